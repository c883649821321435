/*
 * Holds educator, patient and visitor counts for one dashboard report row.
 */
namespace FenreVel.DAL.Projections
{
    public class DashboardReportProjection
    {
        public int EducatorCount { get; set; }
        public int PatientCount { get; set; }
        public int VisitorCount { get; set; }
    }

}
