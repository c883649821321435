/*
 * Pairs a nullable user id with a count of mapped patients.
 */
using System;

namespace FenreVel.DAL.Projections
{
    public class EducatorMappedPatientsCountProjection
    {
        public Guid? UserId { get; set; }
        public int Count { get; set; }
    }
}
