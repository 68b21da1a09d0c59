/*
 * Maps a CRS_PATIENT_PROBLEM row keyed by patient then problem id; the key allows the same
 * PROBLEM_ID under different patients.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_PATIENT_PROBLEM")]
    public partial class CRS_PATIENT_PROBLEM
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PATIENT_ID { get; set; }

        /// <summary>
        /// A PROBLEM_ID alone, as held in CRS_ENC_SEGMENT, cannot pick a row here; the patient id
        /// is needed too, e.g. Find(patientId, problemId).
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PROBLEM_ID { get; set; }

        [StringLength(200)]
        public string PROBLEM_TEXT { get; set; }
    }
}
