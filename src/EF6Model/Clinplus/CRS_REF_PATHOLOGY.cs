/*
 * Maps the CRS_REF_PATHOLOGY detail of a referral: REFERRAL_ID is both its key and its link to
 * CRS_REFERRAL, set up in ClinplusDB, so each referral has at most one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_REF_PATHOLOGY")]
    public partial class CRS_REF_PATHOLOGY
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int REFERRAL_ID { get; set; }

        public string TEST_TEXT { get; set; }
    }
}
