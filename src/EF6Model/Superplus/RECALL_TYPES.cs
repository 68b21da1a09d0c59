/*
 * Maps the RECALL_TYPES lookup keyed by RECALL_TYPE_ID, reached from RECALL through its
 * RECALL_TYPE_ID foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("RECALL_TYPES")]
    public partial class RECALL_TYPES
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int RECALL_TYPE_ID { get; set; }

        [StringLength(60)]
        public string RECALL_TYPE_DESCRIPTION { get; set; }
    }
}
