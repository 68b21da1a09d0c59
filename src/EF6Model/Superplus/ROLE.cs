/*
 * Maps a ROLES row keyed by ROLE_ID; staff link to roles through the STAFF_ROLES join table set up
 * in SuperplusDB.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("ROLES")]
    public partial class ROLE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ROLE_ID { get; set; }

        [StringLength(60)]
        public string ROLE_NAME { get; set; }
    }
}
