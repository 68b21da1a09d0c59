/*
 * Maps a CRS_IMAGE2 row keyed by IMAGE_DOC_ID then IMAGE_ID, with an optional page number and
 * document time; both key parts are set by the caller because neither is generated.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_IMAGE2")]
    public partial class CRS_IMAGE2
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IMAGE_DOC_ID { get; set; }

        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int IMAGE_ID { get; set; }

        public int? PAGE_NO { get; set; }

        public DateTime? DOCUMENT_DATETIME { get; set; }
    }
}
