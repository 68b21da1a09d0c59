/*
 * Maps a pair of group ids, GROUP_ID then SHARED_GROUP_ID, whose combination is the key, so each
 * pairing appears at most once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("CLINICAL_HIST_GROUP_ITEMS")]
    public partial class CLINICAL_HIST_GROUP_ITEMS
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int GROUP_ID { get; set; }

        /// <summary>
        /// Order matters: (1, 2) and (2, 1) are distinct rows.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SHARED_GROUP_ID { get; set; }
    }
}
