/*
 * Maps a doctor's provider number at one clinic, keyed by DOCTOR_CODE then CLINIC_CODE, so each
 * doctor and clinic pair has at most one row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("TREATING_DOCTOR_LOCATIONS")]
    public partial class TREATING_DOCTOR_LOCATIONS
    {
        [Key]
        [Column(Order = 0)]
        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        /// <summary>
        /// Up to 20 characters.
        /// </summary>
        [StringLength(20)]
        public string PROVIDER_NUMBER { get; set; }
    }
}
