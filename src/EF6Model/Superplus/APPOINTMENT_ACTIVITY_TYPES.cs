/*
 * Maps a lookup of activity-type descriptions keyed by ACTIVITY_TYPE_ID; DAILY_SCHEDULES refers to
 * it through its ACTIVITY_TYPE_ID foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("APPOINTMENT_ACTIVITY_TYPES")]
    public partial class APPOINTMENT_ACTIVITY_TYPES
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ACTIVITY_TYPE_ID { get; set; }

        /// <summary>
        /// Up to 60 characters.
        /// </summary>
        [StringLength(60)]
        public string DESCRIPTION { get; set; }
    }
}
