/*
 * Maps a SCHEDULES row for a doctor at a clinic between optional begin and end dates, with a
 * DAYS_TO_REPEAT value and its DAILY_SCHEDULES blocks reached through a collection navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("SCHEDULES")]
    public partial class SCHEDULE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SCHEDULE_ID { get; set; }

        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        public DateTime? BEGIN_DATE { get; set; }

        public DateTime? END_DATE { get; set; }

        public int? DAYS_TO_REPEAT { get; set; }

        /// <summary>
        /// Filled from DAILY_SCHEDULES rows whose SCHEDULE_ID foreign key matches this key.
        /// </summary>
        public virtual ICollection<DAILY_SCHEDULES> DAILY_SCHEDULES { get; set; }
    }
}
