/*
 * Maps a CRS_REFERRAL row keyed by REFERRAL_ID, with optional one-to-one CRS_REF_RADIOLOGY and
 * CRS_REF_PATHOLOGY detail rows configured in ClinplusDB.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_REFERRAL")]
    public partial class CRS_REFERRAL
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int REFERRAL_ID { get; set; }

        /// <summary>
        /// ENCOUNTER_ID and SEGMENT_ID match the two key columns of CRS_ENC_SEGMENT by value; no
        /// relationship is declared for them.
        /// </summary>
        public int ENCOUNTER_ID { get; set; }

        public int SEGMENT_ID { get; set; }

        [StringLength(100)]
        public string ADDRESSBOOK_NAME { get; set; }

        [StringLength(20)]
        public string REF_TYPE { get; set; }

        [StringLength(200)]
        public string SUBJECT { get; set; }

        /// <summary>
        /// Null when no detail row shares this REFERRAL_ID; the detail's key equals this referral's
        /// key, as set up in OnModelCreating.
        /// </summary>
        public virtual CRS_REF_RADIOLOGY CRS_REF_RADIOLOGY { get; set; }

        public virtual CRS_REF_PATHOLOGY CRS_REF_PATHOLOGY { get; set; }
    }
}
