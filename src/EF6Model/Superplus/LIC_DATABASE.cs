/*
 * Maps LIC_DATABASE rows keyed by a caller-assigned DATABASE_ID, each with an optional STATS_DATE.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("LIC_DATABASE")]
    public partial class LIC_DATABASE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int DATABASE_ID { get; set; }

        public DateTime? STATS_DATE { get; set; }
    }
}
