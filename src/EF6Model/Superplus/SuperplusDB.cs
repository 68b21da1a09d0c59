/*
 * Defines the Entity Framework 6 context for the Superplus database, exposing one DbSet per mapped
 * table and mapping the many-to-many link between staff and roles. Table names come from each
 * class's Table attribute, not from the set names. EF builds and caches the model once per context
 * type, so OnModelCreating runs on first use rather than per instance.
 */
using System.Data.Entity;

namespace EF6Model.Superplus
{
    public partial class SuperplusDB : DbContext
    {
        /// <summary>
        /// Uses the connection string named SuperplusDB from the application configuration.
        /// </summary>
        public SuperplusDB()
            : base("name=SuperplusDB")
        {
        }

        /// <summary>
        /// Accepts a raw connection string or a name=... reference.
        /// </summary>
        public SuperplusDB(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// Set names are plural where the class is singular, e.g. PATIENTS holds PATIENT entities
        /// stored in the PATIENTS table.
        /// </summary>
        public virtual DbSet<PATIENT> PATIENTS { get; set; }
        public virtual DbSet<LUCONTACTMETHOD> LUCONTACTMETHOD { get; set; }
        public virtual DbSet<PATIENT_FILE_NUMBERS> PATIENT_FILE_NUMBERS { get; set; }
        public virtual DbSet<CLINIC> CLINICS { get; set; }
        public virtual DbSet<RECALL> RECALLS { get; set; }
        public virtual DbSet<RECALL_TYPES> RECALL_TYPES { get; set; }
        public virtual DbSet<STAFF> STAFF { get; set; }
        public virtual DbSet<ROLE> ROLES { get; set; }
        public virtual DbSet<STAFF_API_ACCESS> STAFF_API_ACCESS { get; set; }
        public virtual DbSet<TREATING_DOCTORS> TREATING_DOCTORS { get; set; }
        public virtual DbSet<TREATING_DOCTOR_LOCATIONS> TREATING_DOCTOR_LOCATIONS { get; set; }
        public virtual DbSet<PRACTICE> PRACTICE { get; set; }
        public virtual DbSet<CLINICAL_HIST_GROUP_ITEMS> CLINICAL_HIST_GROUP_ITEMS { get; set; }
        public virtual DbSet<SCHEDULE> SCHEDULES { get; set; }
        public virtual DbSet<DAILY_SCHEDULES> DAILY_SCHEDULES { get; set; }
        public virtual DbSet<APPOINTMENT_ACTIVITY_TYPES> APPOINTMENT_ACTIVITY_TYPES { get; set; }
        public virtual DbSet<CLINIC_SCHEDULE_EXCLUSIONS> CLINIC_SCHEDULE_EXCLUSIONS { get; set; }
        public virtual DbSet<DOCTOR_SCHEDULE_EXCLUSIONS> DOCTOR_SCHEDULE_EXCLUSIONS { get; set; }
        public virtual DbSet<UNIFIED_APPOINTMENTS> UNIFIED_APPOINTMENTS { get; set; }
        public virtual DbSet<INVOICE> INVOICES { get; set; }
        public virtual DbSet<LIC_DATABASE> LIC_DATABASE { get; set; }
        public virtual DbSet<INTRAMAIL> INTRAMAIL { get; set; }
        public virtual DbSet<MAIL_TO> MAIL_TO { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // ROLE has no inverse navigation, so WithMany() leaves that end without one. Map names
            // the join table STAFF_ROLES, with MapLeftKey STAFF_ID pointing at STAFF and
            // MapRightKey ROLE_ID at ROLES; e.g. staff A1 with roles 3 and 7 gives rows (A1, 3)
            // and (A1, 7).
            modelBuilder.Entity<STAFF>()
                .HasMany(e => e.ROLES)
                .WithMany()
                .Map(m => m.ToTable("STAFF_ROLES").MapLeftKey("STAFF_ID").MapRightKey("ROLE_ID"));
        }
    }
}
