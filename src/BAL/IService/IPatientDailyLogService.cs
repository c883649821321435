/*
 * Declares work on a patient's daily logs, lab reports and chat. Registering a log or lab report
 * returns a nullable id, and image uploads return a ServiceResponse. Logs and lab reports per
 * patient are exposed as IQueryable for OData queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenreVel.Common;
using FenreVel.Model;

namespace FenreVel.BAL.IService
{
    public interface IPatientDailyLogService
    {
        Task<Guid?> RegisterDailyLog(
            PatientDailyLogModel dailyLogModel
        );

        Task<ServiceResponse<bool>> DailyLogImageUpload(
            LogFileModel file,
            Guid userid
        );

        IQueryable<PatientDailyLogOdataModel> GetDailyLogODATA(Guid patientId);
        IQueryable<PatientLabReportOdataModel> GetLabReportODATA(Guid patientId);

        Task<ServiceResponse<bool>> ChatImageUpload(ChatFileModel files);

        IEnumerable<ChatMessageModel> ChatHistory(string groupName, Guid userId);

        Guid? RegisterLabReport(PatientLabReportModel labReportModel, Guid userId);

    }
}
