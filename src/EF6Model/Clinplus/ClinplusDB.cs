/*
 * Defines the Entity Framework 6 context for the Clinplus database: it exposes one DbSet per
 * mapped table and, when the model is built, ties each referral to its optional detail rows by
 * shared key. A caller creates the context, queries the sets and disposes it. EF builds the model
 * once per context type on first use and caches it, so OnModelCreating runs once rather than per
 * instance.
 */
using System.Data.Entity;

namespace EF6Model.Clinplus
{
    public partial class ClinplusDB : DbContext
    {
        /// <summary>
        /// Reads the connection string named ClinplusDB from the application configuration; with
        /// the name= form EF raises an error instead of falling back to a default database if it is
        /// absent.
        /// </summary>
        public ClinplusDB()
            : base("name=ClinplusDB")
        {
        }

        /// <summary>
        /// Takes either a raw connection string or a name=... reference, so a caller can point the
        /// context at another database.
        /// </summary>
        public ClinplusDB(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// Virtual so they can be overridden; DbContext assigns these properties when the context
        /// is constructed.
        /// </summary>
        public virtual DbSet<CRS_ENCOUNTER> CRS_ENCOUNTER { get; set; }
        public virtual DbSet<CRS_ENC_SEGMENT> CRS_ENC_SEGMENT { get; set; }
        public virtual DbSet<CRS_PATIENT_PROBLEM> CRS_PATIENT_PROBLEM { get; set; }
        public virtual DbSet<CRS_ENC_SEGMENT_NOTES> CRS_ENC_SEGMENT_NOTES { get; set; }
        public virtual DbSet<CRS_ENC_SEGMENT_IMM> CRS_ENC_SEGMENT_IMM { get; set; }
        public virtual DbSet<CRS_IMM_TYPE> CRS_IMM_TYPE { get; set; }
        public virtual DbSet<CRS_REFERRAL> CRS_REFERRAL { get; set; }
        public virtual DbSet<CRS_REF_RADIOLOGY> CRS_REF_RADIOLOGY { get; set; }
        public virtual DbSet<CRS_REF_PATHOLOGY> CRS_REF_PATHOLOGY { get; set; }
        public virtual DbSet<CRS_ENC_SEGMENT_DRUG> CRS_ENC_SEGMENT_DRUG { get; set; }
        public virtual DbSet<CRS_REF_RESULT> CRS_REF_RESULT { get; set; }
        public virtual DbSet<CRS_EDOCUMENT> CRS_EDOCUMENT { get; set; }
        public virtual DbSet<CRS_IMAGE2> CRS_IMAGE2 { get; set; }
        /// <summary>
        /// The IMAGE table name comes from the Table attribute on the class, not from this
        /// property's name.
        /// </summary>
        public virtual DbSet<IMAGE> IMAGE { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // HasOptional(...).WithRequired() makes a one-to-zero-or-one link in which the
            // dependent's primary key is also its foreign key, so a CRS_REF_RADIOLOGY row's key
            // equals its referral's REFERRAL_ID, e.g. referral 42 can own only a detail row keyed
            // 42.
            modelBuilder.Entity<CRS_REFERRAL>()
                .HasOptional(e => e.CRS_REF_RADIOLOGY)
                .WithRequired();

            // The same shared-key pairing for CRS_REF_PATHOLOGY; it is independent of the one
            // above, so a referral may have either detail, both or neither.
            modelBuilder.Entity<CRS_REFERRAL>()
                .HasOptional(e => e.CRS_REF_PATHOLOGY)
                .WithRequired();
        }
    }
}
