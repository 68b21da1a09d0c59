/*
 * Maps the PRACTICE table with PRACTICE_NAME, up to 60 characters, as its key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("PRACTICE")]
    public partial class PRACTICE
    {
        [Key]
        [StringLength(60)]
        public string PRACTICE_NAME { get; set; }
    }
}
