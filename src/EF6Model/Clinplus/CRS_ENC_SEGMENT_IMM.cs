/*
 * Maps a CRS_ENC_SEGMENT_IMM row, keyed by encounter, segment and the sequence number SEQ, with an
 * optional count, an optional IMM_TYPE_ID and a comment of up to 200 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_ENC_SEGMENT_IMM")]
    public partial class CRS_ENC_SEGMENT_IMM
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ENCOUNTER_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SEGMENT_ID { get; set; }

        /// <summary>
        /// SEQ tells apart several entries of one segment; since it is not generated, the caller
        /// must supply a value not yet used for that encounter and segment, or the insert collides
        /// with an existing key.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SEQ { get; set; }

        public int? IMM_COUNT { get; set; }

        /// <summary>
        /// Holds an IMM_TYPE_ID by value only; this model declares no relationship for it.
        /// </summary>
        public int? IMM_TYPE_ID { get; set; }

        [StringLength(200)]
        public string COMMENT { get; set; }
    }
}
