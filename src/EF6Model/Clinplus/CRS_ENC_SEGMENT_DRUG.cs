/*
 * Maps a CRS_ENC_SEGMENT_DRUG row attached to an encounter segment, keyed by encounter, segment
 * and drug ids in that order, with an optional count, a short description and a dosage text of any
 * length.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_ENC_SEGMENT_DRUG")]
    public partial class CRS_ENC_SEGMENT_DRUG
    {
        /// <summary>
        /// Together with SEGMENT_ID this matches the key of a segment; no navigation is declared,
        /// so the link holds only through equal values.
        /// </summary>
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
        public int DRUG_ID { get; set; }

        public int? DRUG_COUNT { get; set; }

        [StringLength(200)]
        public string SHORT_DESC { get; set; }

        /// <summary>
        /// No StringLength is set, so EF applies no length check to this text on save.
        /// </summary>
        public string DOSAGE_FULL_TEXT { get; set; }
    }
}
