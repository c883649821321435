/*
 * Extends LoginReturnModel with a patient's SubsCode and five Boolean flags, one for each named
 * form; no defaults are set, so every flag starts false.
 */
using System;

namespace FenreVel.Model
{
    public class PatientLoginReturnModel : LoginReturnModel
    {
        public String SubsCode { get; set; }
        public Boolean ShowMedicalLogForm { get; set; }
        public Boolean ShowDepressionForm { get; set; }
        public Boolean ShowErectileForm { get; set; }
        public Boolean ShowSmokingForm { get; set; }
        public Boolean ShowAlcoholForm { get; set; }
    }
}
