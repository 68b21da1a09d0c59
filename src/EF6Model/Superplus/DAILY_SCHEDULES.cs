/*
 * Maps a time block of a SCHEDULE on one day, keyed by schedule, day id and start time, with an
 * end time, an optional interval and an optional activity type; both foreign keys are declared
 * here with navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("DAILY_SCHEDULES")]
    public partial class DAILY_SCHEDULES
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SCHEDULE_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int DAY_ID { get; set; }

        /// <summary>
        /// START_TIME is part of the key, so two blocks on one day of a schedule must start at
        /// different times, and Find needs the exact DateTime, e.g. Find(5, 2, start).
        /// </summary>
        [Key]
        [Column(Order = 2)]
        public DateTime START_TIME { get; set; }

        public DateTime END_TIME { get; set; }

        public int? INTERVAL { get; set; }

        public int? ACTIVITY_TYPE_ID { get; set; }

        /// <summary>
        /// Nullable foreign key, so a block may have no activity type and this navigation stays
        /// null.
        /// </summary>
        [ForeignKey("ACTIVITY_TYPE_ID")]
        public virtual APPOINTMENT_ACTIVITY_TYPES APPOINTMENT_ACTIVITY_TYPES { get; set; }

        /// <summary>
        /// SCHEDULE_ID is both part of this key and the foreign key, so EF refuses to change it on
        /// a tracked block; moving a block means deleting it and adding a new one.
        /// </summary>
        [ForeignKey("SCHEDULE_ID")]
        public virtual SCHEDULE SCHEDULE { get; set; }
    }
}
