/*
 * Repository for MedicalHistory rows. It adds one report query that counts patients per disease
 * type for the given utype and uid.
 */
using FenreVel.DAL.Entites;
using FenreVel.Model.Report;
using System;
using System.Collections.Generic;

namespace FenreVel.DAL.IRepositories
{
    public interface IMedicalHistoryRepository : IRepository<MedicalHistory>
    {
        IEnumerable<DiseaseTypeWisePatientCount> DiseaseTypeWisePatientCount(int utype, Guid uid);
    }
}
