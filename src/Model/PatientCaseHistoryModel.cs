/*
 * Case history input for one patient: demographics, family history and addiction ids, nested
 * medical history, surgery and medication lists, body measurements, habit flags and log strings.
 * The id fields are List<int> here, while PatientCaseHistoryReturnModel receives the same fields
 * as comma-terminated text and parses them back into lists.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.Model
{
    public class PatientCaseHistoryModel
    {
        public Guid CaseHistoryId { get; set; }
        public Guid PatientId { get; set; }
        public string DOB { get; set; }
        public int Gender { get; set; }
        public List<int> FamilyHistoryIds { get; set; }
        public List<MedicalHistoryModel> MedicalHistory { get; set; }
        public List<SurgeryModel> SurgeryDetails { get; set; }
        public List<MedicationsModel> Medications { get; set; }
        public List<int> AddictionIds { get; set; }
        public float HeightInMeter { get; set; }
        public float WeightInKgs { get; set; }
        public int WaistCurInCms { get; set; }
        public float BMI { get; set; }
        public string BPInMmhg { get; set; }
        public bool DoSmoke { get; set; }
        public bool DoDrink { get; set; }
        public string SmokeLog { get; set; }
        public string AlcoholLog { get; set; }
        public string DepressionLog { get; set; }
        public string ErectileLog { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
