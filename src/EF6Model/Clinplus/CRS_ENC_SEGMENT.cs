/*
 * Maps a CRS_ENC_SEGMENT row: a segment within an encounter, identified by the pair ENCOUNTER_ID
 * and SEGMENT_ID, carrying the patient, an optional problem id and short text fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_ENC_SEGMENT")]
    public partial class CRS_ENC_SEGMENT
    {
        /// <summary>
        /// Column Order sets the key order, so Find takes the encounter id first and the segment id
        /// second, e.g. Find(10, 2) for segment 2 of encounter 10.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ENCOUNTER_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SEGMENT_ID { get; set; }

        public int PATIENT_ID { get; set; }

        public int? PROBLEM_ID { get; set; }

        /// <summary>
        /// At most one character; this model does not limit which character.
        /// </summary>
        [StringLength(1)]
        public string SEGMENT_TYPE { get; set; }

        [StringLength(100)]
        public string ALLERGY_TYPE_DESCRIPTION { get; set; }

        [StringLength(200)]
        public string RFE_TEXT { get; set; }
    }
}
