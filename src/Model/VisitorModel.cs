/*
 * Holds a visitor linked to one patient by PatientId, with a salutation code, name parts and
 * contact details.
 */
using System;

namespace FenreVel.Model
{
    public class VisitorModel
    {
        public Guid VisitorId { get; set; }
        public Guid PatientId { get; set; }
        public int Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }
        public String Email { get; set; }
        public String PhoneNo { get; set; }  
    }
}
