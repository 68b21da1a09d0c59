/*
 * Maps one row of the CRS_EDOCUMENT table for Entity Framework 6, keyed by EDOC_ID and holding
 * four optional timestamps, each null when its column is null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_EDOCUMENT")]
    public partial class CRS_EDOCUMENT
    {
        /// <summary>
        /// The database does not generate this key, so a new row must carry an EDOC_ID set by the
        /// caller before it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int EDOC_ID { get; set; }

        public DateTime? RST_COLLECTED_DATE { get; set; }

        public DateTime? RST_REPORTED_DATE { get; set; }

        public DateTime? RST_REQUESTED_DATE { get; set; }

        public DateTime? RST_RECEIVED_BY_LAB_DATE { get; set; }
    }
}
