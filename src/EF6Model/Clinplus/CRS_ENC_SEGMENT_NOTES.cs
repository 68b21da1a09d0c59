/*
 * Maps a CRS_ENC_SEGMENT_NOTES row, keyed by encounter, segment and NOTES_ID in that order, so one
 * segment can hold several notes rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_ENC_SEGMENT_NOTES")]
    public partial class CRS_ENC_SEGMENT_NOTES
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ENCOUNTER_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SEGMENT_ID { get; set; }

        [Key]
        [Column(Order = 2)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int NOTES_ID { get; set; }

        /// <summary>
        /// No length limit is set, so notes of any length pass EF validation.
        /// </summary>
        public string SECTION_NOTES { get; set; }
    }
}
