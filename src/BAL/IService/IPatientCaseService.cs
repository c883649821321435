/*
 * Declares asynchronous reading of a patient's medical history by patient id, and registering a
 * medical log entry.
 */
using System;
using System.Threading.Tasks;
using FenreVel.Model;

namespace FenreVel.BAL.IService
{
    public interface IPatientCaseService
    {
        Task<PatientCaseHistoryReturnModel> GetMedicalHistory(Guid patientId);

        Task<MedicalLogReturnModel> RegisterMedicalLog(PatientCaseHistoryModel medicalLog);
    }
}
