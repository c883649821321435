/*
 * Adds, lists and toggles patient diet plans through a single repository. RegisterDietPlan creates
 * a plan as active, ActiveToggleDietPlan flips its IsActive flag, and GetDietPlan returns only the
 * patient's active plans. A toggled-off plan therefore disappears from GetDietPlan until it is
 * toggled back on.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.BAL.IService;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using FenreVel.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace FenreVel.BAL
{
    public class PatientDietPlanService : BaseService, IPatientDietPlanService
    {
        private ILogger<PatientDietPlanService> _logger;
        private IMapper _mapper;
        private IPatientDietPlanRepository _patientRepository;
        public PatientDietPlanService(ILogger<PatientDietPlanService> logger, IMapper mapper,
            IPatientDietPlanRepository patientRepository)
        {
            _patientRepository = patientRepository;
            _mapper = mapper;
            _logger = logger;
           
        }

        /// <summary>
        /// Flips IsActive on one plan and stamps who changed it and when. Returns true when the
        /// plan was found and updated, not the new active state. For example, a plan with IsActive
        /// true becomes inactive and the method still returns true. An unknown id returns false.
        /// </summary>
        public bool ActiveToggleDietPlan(Guid dietPlanId, Guid? modifiedBy)
        {
            bool isActive = false;
            try
            {

                DateTime ctime = DateTime.UtcNow;
                PatientDietPlan patientDietPlan = _patientRepository.GetSingle(p => p.DietPlanId == dietPlanId);
                if (patientDietPlan != null)
                {
                    patientDietPlan.IsActive =!patientDietPlan.IsActive;
                    patientDietPlan.ModifiedBy = modifiedBy;
                    patientDietPlan.ModifiedOn = ctime;

                    _patientRepository.Update(patientDietPlan);
                    _patientRepository.SaveChangesManaged();
                    isActive = true;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return isActive;
        }
    
        public async Task<List<PatientDietPlanModel>> GetDietPlan(Guid patientId)
        {
            List<PatientDietPlanModel> patientDietPlanModel = null;
            try
            {
                
                // Only plans with IsActive set to true are returned. A patient with no active
                // plans gets an empty mapped list.
                ICollection<PatientDietPlan> patientDietPlan = await _patientRepository.GetAllByConditionAsync(p => p.PatientId == patientId && p.IsActive==true);             
                patientDietPlanModel = _mapper.Map<List<PatientDietPlanModel>>(patientDietPlan);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return patientDietPlanModel;
        }
        /// <summary>
        /// Every new plan gets a fresh id, a UTC creation time and IsActive true, whatever the
        /// incoming model carries for those fields.
        /// </summary>
        public Guid? RegisterDietPlan(PatientDietPlanModel dietPlanModel)
        {
            Guid? registerDietPlan = null;
            try
            {
                DateTime ctime = DateTime.UtcNow;
                PatientDietPlan patientDietPlan = _mapper.Map<PatientDietPlan>(dietPlanModel);
                patientDietPlan.DietPlanId = Guid.NewGuid();
                patientDietPlan.CreatedOn = ctime;
                patientDietPlan.IsActive = true;
                _patientRepository.Add(patientDietPlan);
                _patientRepository.SaveChangesManaged();
                registerDietPlan = patientDietPlan.DietPlanId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                throw ex;
            }
            return registerDietPlan;
        }
    }
}
