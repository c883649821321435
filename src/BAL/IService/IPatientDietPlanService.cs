/*
 * Declares diet plan operations. Registering a plan returns a nullable id; a patient's plans can
 * be listed, and a plan's active flag can be toggled.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenreVel.Model;

namespace FenreVel.BAL.IService
{
    public interface IPatientDietPlanService
    {       
        Guid? RegisterDietPlan(PatientDietPlanModel dietPlanModel);
        Task<List<PatientDietPlanModel>> GetDietPlan(Guid patientId);
        bool ActiveToggleDietPlan(Guid dietPlanId, Guid? modifiedBy);
    }
}
