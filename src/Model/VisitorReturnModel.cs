/*
 * Returns a visitor together with the patient it belongs to, each with a salutation code and name
 * parts plus a separate full-name string. The full names are plain settable properties and are not
 * built from the parts here.
 */
using System;

namespace FenreVel.Model
{
    public class VisitorReturnModel
    {

        public Guid VisitorId { get; set; }
        public Guid PatientId { get; set; }
        public int Salutation { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }
        public string VisitorName { get; set; }
        public int PatientSalutation { get; set; }
        public String PatientFirstName { get; set; }
        public String PatientMiddleName { get; set; }
        public String PatientLastName { get; set; }
        public string PatientName { get; set; }
        public String Email { get; set; }
        public String PhoneNo { get; set; }       
        public Boolean IsActive { get; set; }
    }
}
