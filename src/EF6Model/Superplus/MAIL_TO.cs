/*
 * Maps one receiver of a mail, keyed by MAIL_ID then RECEIVER_NAME, with per-receiver read and
 * deleted flags.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("MAIL_TO")]
    public partial class MAIL_TO
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MAIL_ID { get; set; }

        /// <summary>
        /// As a key part, the name can appear only once per mail; as a string key it is not
        /// generated, so it must be set before insert.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [StringLength(30)]
        public string RECEIVER_NAME { get; set; }

        [StringLength(1)]
        public string HAS_BEEN_READ { get; set; }

        [StringLength(1)]
        public string MARKED_AS_DELETED { get; set; }
    }
}
