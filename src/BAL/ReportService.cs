/*
 * Builds report data for subscriptions, patient case histories, daily logs, lab reports,
 * per-educator and per-disease patient counts, the dashboard and a patient's criticality trend.
 * Most reports start from the subscription report rows and keep those whose state matches the
 * Activated, Created or Renewed status. For each remaining row they query the per-patient
 * repositories and copy patient, educator and doctor fields from the subscription onto the result
 * model. AutoMapper turns entities into models, and stored numeric codes are turned into enum
 * member names with Enum.Parse. Exceptions thrown inside the try blocks are logged through the
 * injected logger and rethrown, and results are built fully in memory before being returned.
 */
using AutoMapper;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.DAL.Projections;
using FenreVel.Model;
using FenreVel.Model.Report;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.BAL
{
    /// <summary>
    /// Each dependency arrives through the constructor and is kept in a readonly field, so one
    /// instance serves repeated report calls without carrying data from one call to the next.
    /// </summary>
    public class ReportService : BaseService, IReportService
    {
        private readonly ILogger<ReportService> _logger;
        private readonly IMapper _mapper;
        private readonly IConfiguration _Configuration;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly ISubscriptionDtlsRepository _subscriptionDtlsRepository;
        /// <summary>
        /// Supplies the single case history per patient that decides whether a subscription appears
        /// in the case history report.
        /// </summary>
        private readonly IPatientCaseHistoryRepository _patientCaseRepo;
        private readonly IPatientDailyLogRepository _patientDailyLogRepository;
        private readonly IPatientLabReportRepository _patientLabReportRepository;
        private readonly IPatientCriticalityLogRepository _patientCriticalityLogRepository;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IMedicalHistoryRepository _medicalHistoryRepository;
        private readonly IMedicationsRepository _medicationsRepository;
        private readonly ISurgeryRepository _surgeryRepository;

        #region Constructor

        public ReportService(ILogger<ReportService> logger,
                            IMapper mapper,
                            IConfiguration Configuration,
                            IEvmebexUtilityService evmebexUtilityService,
                            ISubscriptionDtlsRepository subscriptionDtlsRepository,
                            IUserProfileRepository userProfileRepository,
                            IPatientCaseHistoryRepository patientCaseRepo,
                            IPatientDailyLogRepository patientDailyLogRepository,
                            IPatientLabReportRepository patientLabReportRepository,
                            IPatientCriticalityLogRepository patientCriticalityLogRepository,
                            IMedicalHistoryRepository medicalHistoryRepository,
                            IMedicationsRepository medicationsRepository,
                            ISurgeryRepository surgeryRepository)
        {
            _logger = logger;
            _mapper = mapper;
            _Configuration = Configuration;
            _evmebexUtilityService = evmebexUtilityService;
            _subscriptionDtlsRepository = subscriptionDtlsRepository;
            _userProfileRepository = userProfileRepository;
            _patientCaseRepo = patientCaseRepo;
            _patientDailyLogRepository = patientDailyLogRepository;
            _patientLabReportRepository = patientLabReportRepository;
            _patientCriticalityLogRepository = patientCriticalityLogRepository;
            _medicalHistoryRepository = medicalHistoryRepository;
            _medicationsRepository = medicationsRepository;
            _surgeryRepository = surgeryRepository;
        }
        #endregion

        #region Subscription

        /// <summary>
        /// Returns the queryable subscription details
        /// </summary>
        public IQueryable<SubscriptionRprtModel> GetSubscriptionReport()
        {
            try
            {
                // The rows are materialized before mapping so the mapped list can be edited in
                // place by the loop below. This report passes true where the others pass false,
                // and it keeps every returned row with no state filter.
                var subsList = _subscriptionDtlsRepository.getSubscriptionsReport(true).ToList();

                var subscriptionList = _mapper.Map<List<SubscriptionRprtModel>>(subsList);
                foreach (var item in subscriptionList)
                {
                    // Public ids are a prefix plus the stored id left-padded with zeros to four
                    // characters: 7 becomes USR0007, and 12345 becomes USR12345 because PadLeft
                    // never truncates. Rows with no PatientId get an empty patient id and gender,
                    // while educator and doctor fields are formatted without that check.
                    item.PatientPublicId = item.PatientId == null ? string.Empty : "USR" + (item.PatientPublicId.ToString()).PadLeft(4, '0');
                    item.EducatorPublicId = "EDU" + (item.EducatorPublicId.ToString()).PadLeft(4, '0');
                    item.DoctorPublicId = "DOC" + (item.DoctorPublicId.ToString()).PadLeft(4, '0');
                    // Enum.Parse accepts a member name or a numeric string and the result is
                    // rendered back as text, so a stored code becomes its GenderEnum name. A null
                    // or unmatched name throws, and the catch below logs and rethrows it.
                    item.PatientGender = item.PatientId == null ? string.Empty : Enum.Parse(typeof(GenderEnum), item.PatientGender).ToString();
                    item.EducatorGender = Enum.Parse(typeof(GenderEnum), item.EducatorGender).ToString();
                    item.DoctorGender = Enum.Parse(typeof(GenderEnum), item.DoctorGender).ToString();
                }
                // AsQueryable wraps the in-memory list, so any further query operators a caller
                // adds run as LINQ to Objects over these already formatted rows.
                return subscriptionList.AsQueryable();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
        }

        #endregion Subscription

        #region CaseHistory
        /// <summary>
        /// Returns the queryable case History details
        /// </summary>
        public async Task<IQueryable<CaseHistoryReportModel>> getCaseHistoryReport()
        {
            var patientCaseHistoryList = new List<CaseHistoryReportModel>();
            var todaysDate = DateTime.UtcNow;

            //Getting subscription only for active,created and renewed
            var subscriptionsReports = _subscriptionDtlsRepository.getSubscriptionsReport(false)
                                        .Where(s => s.State == SubscriptionStatus.Activated.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Created.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Renewed.GetHashCode()).ToList();
            // The filtered subscription query above runs before this try, so only failures inside
            // the loop reach the logging catch.
            try
            {
                // Each iteration awaits its Task.Run before moving on. The lambda therefore runs
                // on a thread-pool thread, but iterations never overlap, and adds to the shared
                // list happen one at a time in subscription order.
                foreach (var subscription in subscriptionsReports)
                {
                    // Stays null when the case history lookup returns nothing, so subscriptions
                    // without a case history are left out of the result instead of appearing as
                    // empty entries.
                    CaseHistoryReportModel patientCaseHistoryModel = null;
                    await Task.Run(() =>
                    {
                        var patientCaseHistory = _patientCaseRepo.GetSingle(p => p.PatientId == subscription.PatientId);
                        if (patientCaseHistory != null)
                        {
                            var medicalHistory = _medicalHistoryRepository.GetAllByCondition(m => m.PatientId == subscription.PatientId).ToList();
                            var surgeryDetails = _surgeryRepository.GetAllByCondition(s => s.PatientId == subscription.PatientId).ToList();
                            var medications = _medicationsRepository.GetAllByCondition(m => m.PatientId == subscription.PatientId).ToList();

                            var medicalHistoryReport = _mapper.Map<List<MedicalHistoryModel>>(medicalHistory);
                            var surgeryDetailsReport = _mapper.Map<List<SurgeryModel>>(surgeryDetails);
                            var medicationsReport = _mapper.Map<List<MedicationsModel>>(medications);

                            patientCaseHistoryModel = _mapper.Map<PatientCaseHistory, CaseHistoryReportModel>(patientCaseHistory);

                            // These assignments come after the mapping above, so the separately
                            // fetched medical history, surgery and medication lists replace
                            // whatever the mapper put in these three properties.
                            patientCaseHistoryModel.MedicalHistory = medicalHistoryReport;
                            patientCaseHistoryModel.SurgeryDetails = surgeryDetailsReport;
                            patientCaseHistoryModel.Medications = medicationsReport;

                            // Name, contact and assignment fields are taken from the subscription
                            // row, not from the case history entity.
                            patientCaseHistoryModel.PatientName = subscription.PatientName;
                            patientCaseHistoryModel.EducatorId = subscription.EducatorId;
                            patientCaseHistoryModel.EducatorName = subscription.EducatorName;
                            patientCaseHistoryModel.DoctorId = subscription.DoctorId;
                            patientCaseHistoryModel.DoctorName = subscription.DoctorName;
                            patientCaseHistoryModel.SubscriptionId = subscription.SubscriptionId;
                            patientCaseHistoryModel.SubsCode = subscription.SubsCode;
                            patientCaseHistoryModel.PatientAddress = subscription.PatientAddress;
                            patientCaseHistoryModel.PatientContactNo = subscription.PatientPhoneNo;
                            patientCaseHistoryModel.PatientEmailId = subscription.PatientEmail;
                        }
                        if (patientCaseHistoryModel != null)
                        {
                            patientCaseHistoryList.Add(patientCaseHistoryModel);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }

            return patientCaseHistoryList.AsQueryable();
        }

        #endregion CaseHistory

        #region PatientDailyLog
        /// <summary>
        /// Returns the queryable patient daily log details
        /// </summary>
        public async Task<IQueryable<PatientDailyLogReportWithDetailModel>> GetPatientDailyLogReport()
        {
            var patientDailyLogReportWithDetailModelList = new List<PatientDailyLogReportWithDetailModel>();

            // Same state filter as the case history report: only Activated, Created or Renewed
            // subscriptions get a daily log entry.
            var subscriptionsReports = _subscriptionDtlsRepository.getSubscriptionsReport(false)
                                        .Where(s => s.State == SubscriptionStatus.Activated.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Created.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Renewed.GetHashCode()).ToList();
            try
            {
                foreach (var subscription in subscriptionsReports)
                {
                    // Unlike the case history report, a header model is created for every filtered
                    // subscription. When the patient has no logs, dailyLog ends up as an empty
                    // list.
                    PatientDailyLogReportWithDetailModel patientDailyLogReportWithDetailModel = new PatientDailyLogReportWithDetailModel();
                    patientDailyLogReportWithDetailModel.SubscriptionId = subscription.SubscriptionId;
                    patientDailyLogReportWithDetailModel.SubsCode = subscription.SubsCode;
                    // PatientId.Value throws InvalidOperationException when a filtered
                    // subscription has no patient, and the catch below then aborts the whole
                    // report.
                    patientDailyLogReportWithDetailModel.PatientId = subscription.PatientId.Value;
                    patientDailyLogReportWithDetailModel.PatientName = subscription.PatientName;
                    patientDailyLogReportWithDetailModel.PatientEmail = subscription.PatientEmail;
					patientDailyLogReportWithDetailModel.PatientAddress = subscription.PatientAddress;
                    patientDailyLogReportWithDetailModel.EducatorId = subscription.EducatorId;
                    patientDailyLogReportWithDetailModel.EducatorName = subscription.EducatorName;
                    patientDailyLogReportWithDetailModel.DoctorId = subscription.DoctorId;
                    patientDailyLogReportWithDetailModel.DoctorName = subscription.DoctorName;

                    await Task.Run(() =>
                    {
                        // Logs are sorted by date and then by time within a day, so the nested
                        // list reads chronologically. The closure captures the foreach variable,
                        // which C# makes fresh for each iteration.
                        var patientLogs = _patientDailyLogRepository.GetAllByCondition(p => p.PatientId == subscription.PatientId).OrderBy(d => d.LogDate).ThenBy(t => t.LogTime);

                        var patientDailyLogReportModelList = new List<PatientDailyLogReportModel>();

                        foreach (var singleLog in patientLogs)
                        {
                            PatientDailyLogReportModel patientDailyLogReportModel = new PatientDailyLogReportModel();
                            patientDailyLogReportModel.PatientName = subscription.PatientName;
                            patientDailyLogReportModel.EducatorName = subscription.EducatorName;
                            // Dates become text with two-digit day, two-digit month and four-digit
                            // year separated by dashes, the same shape the criticality trend
                            // expects for its input dates.
                            patientDailyLogReportModel.LogDate = singleLog.LogDate.ToString("dd-MM-yyyy");
                            patientDailyLogReportModel.LogTime = singleLog.LogTime;
                            patientDailyLogReportModel.Details = singleLog.Details;
                            patientDailyLogReportModel.Comments = singleLog.Comments;
                            // The stored numeric LogType becomes its DailyLogType member name for
                            // display, and the raw code is kept in LogTypeCode; criticality is
                            // handled the same way. A code with no matching member comes back as
                            // its number text.
                            patientDailyLogReportModel.LogType = System.Enum.Parse(typeof(DailyLogType), singleLog.LogType.ToString()).ToString();
                            patientDailyLogReportModel.LogTypeCode = singleLog.LogType;
                            patientDailyLogReportModel.CriticalityStatus = System.Enum.Parse(typeof(CriticalityStatus), singleLog.CriticalityStatus.ToString()).ToString();
                            patientDailyLogReportModel.CriticalityStatusCode = singleLog.CriticalityStatus;
                            patientDailyLogReportModelList.Add(patientDailyLogReportModel);
                        }

                        patientDailyLogReportWithDetailModel.dailyLog = patientDailyLogReportModelList.ToList();
                    }
                    );
                    // Added after the await, so the header is present even when the log query
                    // yields no rows.
                    patientDailyLogReportWithDetailModelList.Add(patientDailyLogReportWithDetailModel);
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }

            return patientDailyLogReportWithDetailModelList.AsQueryable();
        }
        #endregion PatientDailyLog

        #region PatientLabReport
        /// <summary>
        /// Returns the queryable patient lab report details
        /// </summary>
        public async Task<IQueryable<PatientLabRepReportWithDetailModel>> GetPatientLabReport()
        {
            var patientLabReportsList = new List<PatientLabRepReportWithDetailModel>();

            // Same state filter as the other per-patient reports; every filtered subscription
            // produces one header model.
            var subscriptionsReports = _subscriptionDtlsRepository.getSubscriptionsReport(false)
                                        .Where(s => s.State == SubscriptionStatus.Activated.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Created.GetHashCode() ||
                                                    s.State == SubscriptionStatus.Renewed.GetHashCode()).ToList();
            try
            {
                foreach (var subscription in subscriptionsReports)
                {
                    PatientLabRepReportWithDetailModel patientLabRepReportWithDetailModel = new PatientLabRepReportWithDetailModel();
                    patientLabRepReportWithDetailModel.SubscriptionId = subscription.SubscriptionId;
                    patientLabRepReportWithDetailModel.SubsCode = subscription.SubsCode;
                    // As in the daily log report, a filtered subscription with no PatientId throws
                    // here and ends the report through the catch.
                    patientLabRepReportWithDetailModel.PatientId = subscription.PatientId.Value;
                    patientLabRepReportWithDetailModel.PatientName = subscription.PatientName;
                    patientLabRepReportWithDetailModel.PatientEmail = subscription.PatientEmail;
					patientLabRepReportWithDetailModel.PatientAddress = subscription.PatientAddress;

                    patientLabRepReportWithDetailModel.EducatorId = subscription.EducatorId;
                    patientLabRepReportWithDetailModel.EducatorName = subscription.EducatorName;
                    patientLabRepReportWithDetailModel.DoctorId = subscription.DoctorId;
                    patientLabRepReportWithDetailModel.DoctorName = subscription.DoctorName;

                    await Task.Run(() =>
                    {
                        // Lab rows are not sorted here, so they keep whatever order the repository
                        // yields.
                        var patientLabRepLogs = _patientLabReportRepository.GetAllByCondition(p => p.PatientId == subscription.PatientId);
                        var patientLabReportsModelList = new List<PatientLabRepReportModel>();
                        foreach (var singleLog in patientLabRepLogs)
                        {
                            PatientLabRepReportModel labRepModel = new PatientLabRepReportModel();
                            labRepModel.PatientName = subscription.PatientName;
                            labRepModel.EducatorName = subscription.EducatorName;
                            labRepModel.TestName = singleLog.TestName;
                            labRepModel.TestDate = singleLog.TestDate.ToString("dd-MM-yyyy");
                            labRepModel.Value = singleLog.Value;
                            labRepModel.Comments = singleLog.Comments;
                            // The numeric indicator is converted to its LabTestStatusIndicator
                            // member name; unlike the daily log report, the raw code is not kept.
                            labRepModel.LabTestStatusIndicatorVal = Enum.Parse(typeof(LabTestStatusIndicator), singleLog.LabTestStatusIndicator.ToString()).ToString();
                            patientLabReportsModelList.Add(labRepModel);
                        }

                        // Assigned even when empty, so a patient with no lab reports still appears
                        // with an empty labReport list.
                        patientLabRepReportWithDetailModel.labReport = patientLabReportsModelList;
                    }
                    );

                    patientLabReportsList.Add(patientLabRepReportWithDetailModel);
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }

            return patientLabReportsList.AsQueryable();
        }
        #endregion PatientLabReport

        #region EducatorWisePatientCount
        /// <summary>
        /// Returns the queryable Educator wise patient details
        /// </summary>
        public async Task<IQueryable<EducatorWisePatientCount>> EducatorWisePatient()
        {
            // Stays null until the Task.Run body assigns it; the await guarantees that assignment
            // has happened before AsQueryable is called.
            List<EducatorWisePatientCount> educatorWisePatientsCount = null;
            try
            {
                await Task.Run(() =>
                {
                    // Grouping runs in memory after ToList, on the pair of educator id and name.
                    // PatientCount counts subscription rows in a group, so a patient with two
                    // matching subscriptions under the same educator counts twice, and one id
                    // stored with two different names forms two groups. For example, three
                    // Activated rows and one Renewed row for one educator give a count of four.
                    var subscriptionsReports = _subscriptionDtlsRepository.getSubscriptionsReport(false)
                                                                          .Where(s => s.State == SubscriptionStatus.Activated.GetHashCode() ||
                                                                                      s.State == SubscriptionStatus.Created.GetHashCode() ||
                                                                                      s.State == SubscriptionStatus.Renewed.GetHashCode()).ToList()
                                                                          .GroupBy(info => new { info.EducatorId, info.EducatorName })
                                                                          .Select(group => new EducatorWisePatientCount
                                                                          {
                                                                              EducatorId = group.Key.EducatorId,
                                                                              EducatorName = group.Key.EducatorName,
                                                                              PatientCount = group.Count()
                                                                          });

                    educatorWisePatientsCount = subscriptionsReports.ToList();
                }
                );
                return educatorWisePatientsCount.AsQueryable<EducatorWisePatientCount>();
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }
        }
        #endregion EducatorWisePatientCount

        #region DiseaseTypeWisePatientCount
        /// <summary>
        /// Returns the queryable Disease wise patient details
        /// </summary>
        public async Task<IQueryable<DiseaseTypeWisePatientCount>> DiseaseTypeWisePatientCount(int utype, Guid uid)
        {
            List<DiseaseTypeWisePatientCount> diseaseTypeWisePatientsCount = null;
            try
            {
                await Task.Run(() =>
                {
                    // The counts come from the repository, which receives the caller's user type
                    // and id unchanged; this method only adds display names afterwards.
                    diseaseTypeWisePatientsCount = _medicalHistoryRepository.DiseaseTypeWisePatientCount(utype, uid).ToList();
                });

                foreach (var item in diseaseTypeWisePatientsCount)
                {
                    // Each numeric DiseaseType is converted to its MedicalHistoryCTEnum member
                    // name, leaving the numeric value in place for callers that need the code.
                    item.DiseaseTypeVal = Enum.Parse(typeof(MedicalHistoryCTEnum), item.DiseaseType.ToString()).ToString();
                }

                return diseaseTypeWisePatientsCount.AsQueryable();
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }
        }
        #endregion DiseaseTypeWisePatientCount

        #region Dashboard

        public IEnumerable<DashboardReportProjection> GetDashboardReport(int utype, Guid uid)
        {
            try
            {
                // The repository result is returned as is, with utype and uid forwarded unchanged.
                var counts = _userProfileRepository.GetDashboardReport(utype, uid);
                return counts;
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }
        }

        #endregion

        #region PatientCriticality
        public IEnumerable<PatientCriticalityTrendProjection> GetPatientCriticalityTrend(int utype, Guid uid, PatientCriticalityQueryModel queryModel)
        {
            try
            {
                // Access starts denied and is granted only when a latest subscription links the
                // caller to the requested patient. A utype other than the three checked leaves it
                // false.
                bool hasAccess = false;

                if(utype == (int)UserTypeEnum.Doctor)
                {
                    // For doctors, the caller id is first passed through GetImpersonatedDoctorId,
                    // and that result is the doctor id matched against the subscription.
                    Guid doctorId = EvmebexCommonUtility.GetImpersonatedDoctorId(uid);
                    var subsDtl = _subscriptionDtlsRepository.GetSingle(s => s.DoctorId == doctorId && s.PatientId == queryModel.PatientId && s.IsLatest == true);
                    if (subsDtl != null)
                    {
                        hasAccess = true;
                    }  
                }
                else if(utype == (int)UserTypeEnum.Educator)
                {
                    // For educators, the caller id itself is matched against the subscription's
                    // educator.
                    var subsDtl = _subscriptionDtlsRepository.GetSingle(s => s.EducatorId == uid && s.PatientId == queryModel.PatientId && s.IsLatest == true);
                    if (subsDtl != null)
                    {
                        hasAccess = true;
                    }
                }
                else if(utype == (int)UserTypeEnum.Patients && uid == queryModel.PatientId)
                {
                    // Patients can read only their own trend: the id check in the condition above
                    // must pass before the latest-subscription lookup is made.
                    var subsDtl = _subscriptionDtlsRepository.GetSingle(s => s.PatientId == uid && s.IsLatest == true);
                    if (subsDtl != null)
                    {
                        hasAccess = true;
                    }
                }

                if (hasAccess)
                {
                    // Both dates must match dd-MM-yyyy exactly under invariant culture. Any other
                    // shape throws FormatException, which is logged and rethrown. Parsed values
                    // are midnight of the given day.
                    var FromDateTime = DateTime.ParseExact(queryModel.FromDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    var ToDateTime = DateTime.ParseExact(queryModel.ToDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    // The range includes FromDate and excludes ToDate. Records from midnight of
                    // the first day up to the moment before midnight of ToDate are returned, so
                    // records dated on ToDate itself are left out.
                    var criticalityTrend = _patientCriticalityLogRepository.GetAllByCondition(
                        c => c.UserId == queryModel.PatientId &&
                         DateTime.Compare(c.CreatedAt, FromDateTime) >= 0 &&
                         DateTime.Compare(c.CreatedAt, ToDateTime) < 0)
                        .OrderBy(x => x.CreatedAt).ToList();
                    var patientCriticalityTrends = _mapper.Map<List<PatientCriticalityTrendProjection>>(criticalityTrend);

                    // Fills calendar days that have no record by repeating the previous record's
                    // status. With a record at 09:30 on day 1 followed by one at 08:00 on day 4,
                    // the loop adds entries at 09:30 on days 2 and 3. Day 4 is skipped because the
                    // comparison uses dates only, and records on the same or consecutive days add
                    // nothing.
                    var missingDates = new List<PatientCriticalityTrendProjection>();
                    PatientCriticalityTrendProjection prev = null;
                    foreach (var item in patientCriticalityTrends)
                    {
                        if (prev != null)
                        {
                            for (var dt = prev.CreatedAt.AddDays(1); item.CreatedAt.Date > dt.Date; dt = dt.AddDays(1))
                            {
                                // Filled entries carry only the two status properties and the
                                // date, so all their other properties keep default values.
                                var trendItem = new PatientCriticalityTrendProjection();
                                trendItem.CriticalityStatusStr = prev.CriticalityStatusStr;
                                trendItem.CriticalityStatus = prev.CriticalityStatus;
                                trendItem.CreatedAt = dt;
                                missingDates.Add(trendItem);
                            }
                        }
                        prev = item;
                    }
                    // The real and filled entries are merged and sorted by CreatedAt, which places
                    // each filled day between its neighbouring records.
                    patientCriticalityTrends = patientCriticalityTrends.Union(missingDates).OrderBy(p => p.CreatedAt).ToList();
                    return patientCriticalityTrends.AsEnumerable();
                }
                // Without access the method returns null rather than an empty sequence, so callers
                // must check for null before enumerating.
                return null; 
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
                throw ex;
            }
        }
        #endregion PatientCriticality
    }
}
