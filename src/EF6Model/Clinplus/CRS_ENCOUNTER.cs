/*
 * Maps a CRS_ENCOUNTER row for Entity Framework 6: one encounter for one patient, with optional
 * start and end times, doctor details and the encounter's segments reachable through a collection
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_ENCOUNTER")]
    public partial class CRS_ENCOUNTER
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ENCOUNTER_ID { get; set; }

        public int PATIENT_ID { get; set; }

        public int? USER_GROUP_ID { get; set; }

        /// <summary>
        /// Limited to 100 characters; a longer value fails EF validation when SaveChanges runs.
        /// </summary>
        [StringLength(100)]
        public string PATIENT_FULLNAME { get; set; }

        public DateTime? START_DATETIME { get; set; }

        public DateTime? END_DATETIME { get; set; }

        public DateTime? ACTUAL_DURATION { get; set; }

        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [StringLength(100)]
        public string CONV_DOCTOR_NAME { get; set; }

        /// <summary>
        /// Virtual so EF can lazy-load the segments when proxies are enabled; each segment's
        /// ENCOUNTER_ID has the same name as this key, which EF conventions take as the foreign
        /// key.
        /// </summary>
        public virtual ICollection<CRS_ENC_SEGMENT> CRS_ENC_SEGMENT { get; set; }
    }
}
