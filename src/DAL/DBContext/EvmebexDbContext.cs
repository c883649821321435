/*
 * Registers every persisted entity with Entity Framework Core and fixes each one's primary key.
 * The context is built from injected options, so the provider and connection come from whoever
 * configures it. Each DbSet property exposes one entity type for LINQ queries and change tracking.
 * Most entity classes also carry Table attributes that fix their table names.
 */
using FenreVel.DAL.Entites;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;

namespace FenreVel.DAL.DBContext
{
    public class EvmebexDbContext: DbContext
    {
        /// <summary>
        /// The options carry the provider and connection settings, so the context itself holds no
        /// connection details.
        /// </summary>
        public EvmebexDbContext(DbContextOptions<EvmebexDbContext> options) : base(options) { }
        
        public DbSet<UserProfile> UserProfile { get; set; }
        public DbSet<SubscriptionDtls> SubscriptionDtls { get; set; }
        public DbSet<TransactionDtls> TransactionDtls { get; set; }
        public DbSet<PatientCaseHistory> PatientCaseHistory { get; set; }
        public DbSet<PatientDailyLog> PatientDailyLog { get; set; }
        public DbSet<MedicalHistory> MedicalHistory { get; set; }
        public DbSet<Medications> Medications { get; set; }
        public DbSet<Surgery> Surgery { get; set; }
        public DbSet<CodeType> CodeType { get; set; }
        public DbSet<CodeValue> CodeValue { get; set; }
        public DbSet<AppGlobalSettings> AppGlobalSettings { get; set; }
        public DbSet<NotificationDetails> NotificationDetails { get; set; }
        public DbSet<ChatMessage> ChatMessage { get; set; }
        public DbSet<MenuItem> MenuItem { get; set; }
        public DbSet<MenuIRoleMap> MenuIRoleMap { get; set; }
        public DbSet<VistorPatientMap> VistorPatientMap { get; set; }
        public DbSet<PatientLabReport> PatientLabReport { get; set; }
        public DbSet<UserFeedback> UserFeedback { get; set; }
        public DbSet<PatientCriticalityLog> PatientCriticalityLog { get; set; }
        /// <summary>
        /// The property is plural but the table name still comes from the Table attribute on
        /// PatientDietPlan, Patient_Diet_Plan; a DbSet name becomes the table name only when
        /// nothing else maps the table.
        /// </summary>
        public DbSet<PatientDietPlan> PatientDietPlans { get; set; }
        public DbSet<TermsConditionMst> TermsConditionMst { get; set; }

        /// <summary>
        /// Fluent HasKey takes precedence over data annotations, and several entities also mark the
        /// same property with Key, so both agree. Key names such as DailylogId or Logid do not
        /// follow the Id or TypeNameId convention, so without this configuration or an attribute EF
        /// would find no key for them.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UserProfile>().HasKey(p => p.UserId);
            modelBuilder.Entity<SubscriptionDtls>().HasKey(p => p.SubscriptionId);
            modelBuilder.Entity<TransactionDtls>().HasKey(p => p.Id);
            modelBuilder.Entity<PatientCaseHistory>().HasKey(p => p.CaseHistoryId);
            modelBuilder.Entity<MedicalHistory>().HasKey(p => p.MedHistoryId);
            modelBuilder.Entity<Medications>().HasKey(p => p.MedicationId);
            modelBuilder.Entity<Surgery>().HasKey(p => p.SurgeryId);
            modelBuilder.Entity<CodeType>().HasKey(p => p.CodeTypeId);
            modelBuilder.Entity<CodeValue>().HasKey(p => p.CodeValueId);
            modelBuilder.Entity<AppGlobalSettings>().HasKey(p => p.AppGlobalSettingsId);
            modelBuilder.Entity<PatientDailyLog>().HasKey(p => p.DailylogId);
            modelBuilder.Entity<ChatMessage>().HasKey(p => p.ChatId);
            modelBuilder.Entity<MenuItem>().HasKey(p => p.id);
            modelBuilder.Entity<MenuIRoleMap>().HasKey(p => p.id);
            modelBuilder.Entity<VistorPatientMap>().HasKey(p => p.id);
            modelBuilder.Entity<PatientLabReport>().HasKey(p => p.LabReportId);
            modelBuilder.Entity<UserFeedback>().HasKey(p => p.FeedbackId);
            modelBuilder.Entity<PatientCriticalityLog>().HasKey(p => p.Logid);
            modelBuilder.Entity<PatientDietPlan>().HasKey(p => p.DietPlanId);
            modelBuilder.Entity<TermsConditionMst>().HasKey(p=>p.Id);
        }
    }
}
