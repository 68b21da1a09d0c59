/*
 * Maps a DOCTOR_SCHEDULE_EXCLUSIONS row for a doctor at a clinic, keyed by doctor code, clinic
 * code and start date, with an optional end date and notes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("DOCTOR_SCHEDULE_EXCLUSIONS")]
    public partial class DOCTOR_SCHEDULE_EXCLUSIONS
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
        /// Because START_DATE is in the key, two exclusions for the same doctor and clinic need
        /// different start values.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        public DateTime START_DATE { get; set; }

        public DateTime? END_DATE { get; set; }

        [StringLength(200)]
        public string NOTES { get; set; }
    }
}
