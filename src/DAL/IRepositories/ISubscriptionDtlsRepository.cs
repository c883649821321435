using FenreVel.DAL.Entites;
using FenreVel.DAL.Projections;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace FenreVel.DAL.IRepositories
{
    public interface ISubscriptionDtlsRepository : IRepository<SubscriptionDtls>
    {
        /// <summary>
        /// Every subscription with its doctor's, educator's and patient's details. True keeps codes
        /// that have no patient yet; false keeps only those with a patient.
        /// </summary>
        IEnumerable<SubscriptionReportProjection> getSubscriptionsReport(bool includeWithoutPatient);
        /// <summary>
        /// The matching subscriptions with the names and public ids of their doctor, educator and
        /// patient.
        /// </summary>
        IEnumerable<SubscriptionDtlsProjection> GetSubscriptionDtls(Expression<Func<SubscriptionDtls, bool>> condition);
    }
}
