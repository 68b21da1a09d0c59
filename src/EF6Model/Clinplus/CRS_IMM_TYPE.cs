/*
 * Maps CRS_IMM_TYPE, a lookup of descriptions keyed by IMM_TYPE_ID, the same column name that
 * CRS_ENC_SEGMENT_IMM carries.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_IMM_TYPE")]
    public partial class CRS_IMM_TYPE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IMM_TYPE_ID { get; set; }

        [StringLength(100)]
        public string IMM_DESC { get; set; }
    }
}
