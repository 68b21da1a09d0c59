/*
 * Maps the LUCONTACTMETHOD lookup keyed by ID, whose rows PATIENT reaches through its
 * PREFERRED_CONTACT_METHOD foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("LUCONTACTMETHOD")]
    public partial class LUCONTACTMETHOD
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ID { get; set; }

        [StringLength(30)]
        public string DESCRIPTION { get; set; }
    }
}
