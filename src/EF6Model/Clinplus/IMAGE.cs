/*
 * Maps an IMAGE row keyed by IMAGE_ID, storing a PATIENT_ID and a file extension of up to 10
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("IMAGE")]
    public partial class IMAGE
    {
        /// <summary>
        /// Caller-supplied key, as the database does not generate it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IMAGE_ID { get; set; }

        public int PATIENT_ID { get; set; }

        [StringLength(10)]
        public string FILE_EXTENSION { get; set; }
    }
}
