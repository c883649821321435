/*
 * Case history as read back for one patient, with audit fields, and with family history and
 * addiction ids held as comma-terminated text. FamilyHistoryIdsMasked and AddictionIdsMasked parse
 * that text into integer lists on every read, so each read returns a new list and changes to that
 * list do not touch the text.
 */
using System;
using System.Collections.Generic;

namespace FenreVel.Model
{
    public class PatientCaseHistoryReturnModel
    {
        public Guid CaseHistoryId { get; set; }
        public Guid PatientId { get; set; }
        public string DOB { get; set; }
        public int Gender { get; set; }
        public string FamilyHistoryIds { get; set; }
        public List<int> FamilyHistoryIdsMasked
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(FamilyHistoryIds))
                {
                    // The last character is always dropped as the trailing separator, so the text
                    // must end with a comma: "1,4,7," becomes "1,4,7" and then [1, 4, 7].
                    var trimmedFamilyHistoryIds = FamilyHistoryIds.Substring(0, FamilyHistoryIds.Length - 1);
                    var familyHistoryIds = trimmedFamilyHistoryIds.Split(",");
                    List<int> ids = new List<int>();
                    foreach (var fam in familyHistoryIds)
                    {
                        // Convert.ToInt32 throws FormatException on any piece that is not an
                        // integer, including the empty piece that ",," produces.
                        ids.Add(Convert.ToInt32(fam));
                    }

                    return ids;
                }
                else
                {
                    // Null, empty or whitespace-only text gives an empty list, not null.
                    return new List<int>();
                }

            }
        }
        public List<MedicalHistoryModel> MedicalHistory { get; set; }
        public List<SurgeryModel> SurgeryDetails { get; set; }
        public List<MedicationsModel> Medications { get; set; }
        public string AddictionIds { get; set; }
        public List<int> AddictionIdsMasked
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(AddictionIds))
                {
                    // Parsed the same way as FamilyHistoryIdsMasked: for example, "2," trims to
                    // "2" and yields [2].
                    var trimmedAddictionIds = AddictionIds.Substring(0, AddictionIds.Length - 1);
                    var addictionIds = trimmedAddictionIds.Split(",");
                    List<int> ids = new List<int>();
                    foreach (var fam in addictionIds)
                    {
                        ids.Add(Convert.ToInt32(fam));
                    }

                    return ids;
                }
                else
                {
                    return new List<int>();
                }

            }
        }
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
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
    }
}
