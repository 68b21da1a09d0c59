/*
 * Maps a file number a clinic holds for a patient, keyed by PATIENT_ID then CLINIC_CODE, so a
 * patient has at most one file number per clinic.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("PATIENT_FILE_NUMBERS")]
    public partial class PATIENT_FILE_NUMBERS
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PATIENT_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        /// <summary>
        /// Up to 20 characters.
        /// </summary>
        [StringLength(20)]
        public string FILE_NUMBER { get; set; }
    }
}
