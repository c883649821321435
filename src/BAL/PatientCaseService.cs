/*
 * Reads and records a patient's case history together with its medical history, medication and
 * surgery rows, using repositories for data access and AutoMapper to convert between entities and
 * models. GetMedicalHistory loads the patient's single case-history row and, only when it exists,
 * attaches the three related lists to the mapped result. RegisterMedicalLog either updates the
 * four log texts of an existing case history, or creates a new one. Creating it also updates the
 * user profile's date of birth and gender and inserts the related rows, inside one transaction run
 * through the repository's execution strategy. Both paths end by computing which follow-up forms
 * the client should show.
 */
using AutoMapper;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.BAL
{
    public class PatientCaseService : BaseService, IPatientCaseService
    {
        private readonly ILogger<PatientCaseService> _logger;
        private readonly IUserProfileRepository _userProfileRepository;
        /// <summary>
        /// Besides reads and writes of case histories, this repository also supplies the execution
        /// strategy and the transaction used by the creation path of RegisterMedicalLog.
        /// </summary>
        private readonly IPatientCaseHistoryRepository _patientCaseRepo;
        private readonly IMedicalHistoryRepository _medicalHistoryRepository;
        private readonly IMedicationsRepository _medicationsRepository;
        private readonly ISurgeryRepository _surgeryRepository;
        private readonly IMapper _mapper;

        /// <summary>
        /// Only stores the injected dependencies; none is checked for null, so a missing one fails
        /// only when first used.
        /// </summary>
        public PatientCaseService(ILogger<PatientCaseService> logger, IMapper mapper, 
            IUserProfileRepository userProfileRepository, IPatientCaseHistoryRepository patientCaseRepo, 
            IMedicalHistoryRepository medicalHistoryRepository, IMedicationsRepository medicationsRepository,
            ISurgeryRepository surgeryRepository)
        {
            _userProfileRepository = userProfileRepository;
            _patientCaseRepo = patientCaseRepo;
            _medicalHistoryRepository = medicalHistoryRepository;
            _medicationsRepository = medicationsRepository;
            _surgeryRepository = surgeryRepository;
            _mapper = mapper;
            _logger = logger;
        }

        /// <summary>
        /// Get MedicalHistory
        /// </summary>
        /// <param name="patientId"></param>
        /// <returns></returns>
        public async Task<PatientCaseHistoryReturnModel> GetMedicalHistory(Guid patientId)
        {
            // Stays null when the patient has no case-history row, so callers receive null rather
            // than an empty model.
            PatientCaseHistoryReturnModel patientCaseHistoryModel = null;

            try
            {
                // The repository calls are synchronous; they run on a thread-pool thread and are
                // awaited, so the model is fully assigned before the method returns.
                await Task.Run(() =>
                {
                    PatientCaseHistory patientCaseHistory = _patientCaseRepo.GetSingle(p => p.PatientId == patientId);
                    if (patientCaseHistory != null)
                    {
                        // Related rows are queried only after a case history is found, so a
                        // patient with medical history rows but no case history still gets null.
                        List<MedicalHistory> medicalHistory = _medicalHistoryRepository.GetAllByCondition(m => m.PatientId == patientId).ToList();
                        List<Surgery> surgeryHistory = _surgeryRepository.GetAllByCondition(s => s.PatientId == patientId).ToList();
                        List<Medications> medicationsHistory = _medicationsRepository.GetAllByCondition(m => m.PatientId == patientId).ToList();
                        var medicalHistoryModel = _mapper.Map<List<MedicalHistoryModel>>(medicalHistory);
                        var surgeryHistoryModel = _mapper.Map<List<SurgeryModel>>(surgeryHistory);
                        var medicationsModel = _mapper.Map<List<MedicationsModel>>(medicationsHistory);
                        // The case history is mapped first and its three list properties are then
                        // overwritten, so the separately queried lists replace whatever the mapper
                        // placed there.
                        patientCaseHistoryModel = _mapper.Map<PatientCaseHistory, PatientCaseHistoryReturnModel> (patientCaseHistory);
                        patientCaseHistoryModel.MedicalHistory = medicalHistoryModel;
                        patientCaseHistoryModel.SurgeryDetails = surgeryHistoryModel;
                        patientCaseHistoryModel.Medications = medicationsModel;
                    }
                });
            }
            catch (Exception e)
            {
                // The exception is logged here and then passed on, so the caller still sees the
                // failure.
                _logger.LogError(e, e.Message);
                throw e;
            }

            return patientCaseHistoryModel;
        }

        /// <summary>
        /// Returns flags that tell the client which forms to show next; throws EvmebexException
        /// when validation fails.
        /// </summary>
        public async Task<MedicalLogReturnModel> RegisterMedicalLog(PatientCaseHistoryModel medicalLog)
        {
            Guid? medicalLogId = null;
            MedicalLogReturnModel medicalLogShowControl = null;
            //Validates the data annotation on [Domain]Model
            var validationResponse = Validate();
            // When validation fails, nothing is read or written and the else branch throws.
            if (validationResponse.IsValid)
            {
                //Continue to insert the request to the database.
                //Using the repository DB context transaction.
                try
                {
                    // One timestamp is taken, so every created or modified date written by this
                    // call has the same value.
                    DateTime currentTime = DateTime.UtcNow;
                    Guid createdBy = medicalLog.CreatedBy;
                    // Whether a case history already exists chooses between the update-only path
                    // and the full creation path.
                    PatientCaseHistory patientCaseHistory = _patientCaseRepo.GetSingle(p => p.PatientId == medicalLog.PatientId);
                    if (patientCaseHistory != null)
                    {
                        patientCaseHistory.ModifiedBy = createdBy;
                        patientCaseHistory.ModifiedOn = currentTime;
                        // Only non-empty texts overwrite the stored log. A request with
                        // DepressionLog set to "" keeps the previous depression log, while a
                        // whitespace-only text still replaces it.
                        if (medicalLog.DepressionLog != null && medicalLog.DepressionLog != "")
                        {
                            patientCaseHistory.DepressionLog = medicalLog.DepressionLog;
                        }
                        if (medicalLog.SmokeLog != null && medicalLog.SmokeLog != "")
                        {
                            patientCaseHistory.SmokeLog = medicalLog.SmokeLog;
                        }
                        if (medicalLog.AlcoholLog != null && medicalLog.AlcoholLog != "")
                        {
                            patientCaseHistory.AlcoholLog = medicalLog.AlcoholLog;
                        }
                        if (medicalLog.ErectileLog != null && medicalLog.ErectileLog != "")
                        {
                            patientCaseHistory.ErectileLog = medicalLog.ErectileLog;
                        }

                        //Patient Case History
                        _patientCaseRepo.Update(patientCaseHistory);
                        // This path leaves the user profile, date of birth, gender and the related
                        // lists untouched and opens no explicit transaction.
                        _patientCaseRepo.SaveChangesManaged();
                    }
                    else
                    {
                        // The mapping and stamping happen before the transaction starts. PatientId
                        // is taken from the request and replaces any value the mapper produced.
                        var medicalHistoryList = _mapper.Map<IList<MedicalHistoryModel>, IList<MedicalHistory>>(medicalLog.MedicalHistory);
                        foreach (MedicalHistory medicalHistory in medicalHistoryList)
                        {
                            medicalHistory.CreatedBy = createdBy;
                            medicalHistory.CreatedOn = currentTime;
                            medicalHistory.PatientId = medicalLog.PatientId;
                        }

                        var medicationsList = _mapper.Map<IList<MedicationsModel>, IList<Medications>>(medicalLog.Medications);
                        foreach (Medications medication in medicationsList)
                        {
                            medication.CreatedBy = createdBy;
                            medication.CreatedOn = currentTime;
                            medication.PatientId = medicalLog.PatientId;
                        }

                        var surgeryList = _mapper.Map<IList<SurgeryModel>, IList<Surgery>>(medicalLog.SurgeryDetails);
                        foreach (Surgery surgery in surgeryList)
                        {
                            surgery.CreatedBy = createdBy;
                            surgery.CreatedOn = currentTime;
                            surgery.PatientId = medicalLog.PatientId;
                        }

                        // The transaction is begun inside the delegate, so if the configured
                        // strategy retries after a transient failure, each attempt opens its own
                        // transaction.
                        await _patientCaseRepo.GetExecutionStrategy().ExecuteAsync(async () =>
                        {
                            using (IEvmebexDbTransactionManager dbTransactionManager = _patientCaseRepo.BeginTransactionManaged())
                            {
                                try
                                {
                                    //UserProfile - Update Gender and DOB
                                    UserProfile patientUserProfile = _userProfileRepository.GetSingle(u => u.UserId == medicalLog.PatientId);
                                    // DOB must match "dd-MM-yyyy" exactly. For example,
                                    // "05-03-1990" becomes 5 March 1990, while "1990-03-05" throws
                                    // FormatException. That exception, like a
                                    // NullReferenceException when no profile matches the patient,
                                    // is caught below and rolls the transaction back.
                                    patientUserProfile.DOB = DateTime.ParseExact(medicalLog.DOB, "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                    patientUserProfile.Gender = medicalLog.Gender;

                                    //Patient Case History
                                    patientCaseHistory = _mapper.Map<PatientCaseHistoryModel, PatientCaseHistory>(medicalLog);
                                    // A fresh key is generated here rather than taken from the
                                    // request.
                                    patientCaseHistory.CaseHistoryId = System.Guid.NewGuid();
                                    patientCaseHistory.CreatedOn = currentTime;
                                    patientCaseHistory.CreatedBy = createdBy;
                                    var tempFamilyHistoryIds = string.Empty;
                                    // Builds a comma-terminated list: ids [2, 5] give "2,5,", and
                                    // an empty list gives an empty string.
                                    foreach(int item in medicalLog.FamilyHistoryIds)
                                    {
                                        tempFamilyHistoryIds += item + ",";
                                    }
                                                   
                                    patientCaseHistory.FamilyHistoryIds = tempFamilyHistoryIds;
                                    var tempAddictionIds = string.Empty;
                                    foreach (int item in medicalLog.AddictionIds)
                                    {
                                        tempAddictionIds += item + ",";
                                    }

                                    patientCaseHistory.AddictionIds = tempAddictionIds;

                                    // The writes run on a thread-pool thread but are awaited, so
                                    // the commit below happens only after every save has finished.
                                    await Task.Run(() =>
                                    {
                                        patientUserProfile.ModifiedBy = createdBy;
                                        patientUserProfile.ModifiedOn = currentTime;
                                        _userProfileRepository.Update(patientUserProfile);
                                        // The profile and the case history are saved before the
                                        // related rows, and each repository saves separately
                                        // within the transaction opened above.
                                        _userProfileRepository.SaveChangesManaged();

                                        _patientCaseRepo.Add(patientCaseHistory);
                                        _patientCaseRepo.SaveChangesManaged();

                                        // Each entity is added and saved individually, so a
                                        // failure partway through raises an exception that leads
                                        // to the rollback below.
                                        foreach (MedicalHistory item in medicalHistoryList)
                                        {
                                            _medicalHistoryRepository.Add(item);
                                            _medicalHistoryRepository.SaveChangesManaged();
                                        }

                                        foreach (Medications item in medicationsList)
                                        {
                                            _medicationsRepository.Add(item);
                                            _medicationsRepository.SaveChangesManaged();
                                        }

                                        foreach (Surgery item in surgeryList)
                                        {
                                            _surgeryRepository.Add(item);
                                            _surgeryRepository.SaveChangesManaged();
                                        }
                                    });

                                    dbTransactionManager.CommitTransaction();
                                    medicalLogId = patientCaseHistory.CaseHistoryId;
                                }
                                catch (Exception e)
                                {
                                    // Rolls back and rethrows. The outer catch logs the same
                                    // exception again, so a failure in this block is logged twice.
                                    dbTransactionManager.RollBackTransaction();
                                    _logger.LogError(e, e.Message);
                                    throw e;
                                }
                            }
                        });
                    }


                    // The flags are built from patientCaseHistory, which holds the updated row on
                    // the first path and the newly created entity on the second.
                    medicalLogShowControl = new MedicalLogReturnModel();
                    if (patientCaseHistory != null)
                    {
                        // Once a case history exists, the initial medical log form is hidden. Each
                        // follow-up form is shown only while its log is still null, and the update
                        // path never sets a log back to null.
                        medicalLogShowControl.ShowMedicalLogForm = false;
                        medicalLogShowControl.ShowDepressionForm = patientCaseHistory.DepressionLog == null;
                        // For example, a case history with Gender equal to the Female value hides
                        // the erectile form even when ErectileLog is null; any other gender shows
                        // it while the log is null.
                        medicalLogShowControl.ShowErectileForm = patientCaseHistory.ErectileLog == null && patientCaseHistory.Gender != (int)GenderEnum.Female;
                        // The smoking and alcohol forms also depend on the stored DoSmoke and
                        // DoDrink answers. For example, DoSmoke false hides the smoking form
                        // regardless of SmokeLog.
                        medicalLogShowControl.ShowSmokingForm = patientCaseHistory.SmokeLog == null && patientCaseHistory.DoSmoke;
                        medicalLogShowControl.ShowAlcoholForm = patientCaseHistory.AlcoholLog == null && patientCaseHistory.DoDrink;
                    }
                    else
                    {
                        // When no case history object is available, every form is shown, starting
                        // with the initial medical log form.
                        medicalLogShowControl.ShowMedicalLogForm = true;
                        medicalLogShowControl.ShowDepressionForm = true;
                        medicalLogShowControl.ShowErectileForm = true;
                        medicalLogShowControl.ShowSmokingForm = true;
                        medicalLogShowControl.ShowAlcoholForm = true;
                    }

                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                    throw e;
                }
            }
            else
            {
                //Help the better developer understand the problem with apt error message.
                throw new EvmebexException("The custom mesages or the list of messages from validation object",
                    null);
            }

            // Null is never returned from this line, because every failure above throws before
            // reaching it.
            return medicalLogShowControl;
        }
            
    }
}
