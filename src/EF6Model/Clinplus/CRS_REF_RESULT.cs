/*
 * Maps a CRS_REF_RESULT row for a patient keyed by RESULT_ID, with status, priority, assignment
 * fields and two timestamps. EDOC_ID and IMAGE_DOC_ID share names with keys of CRS_EDOCUMENT and
 * CRS_IMAGE2, but no relationship is declared, so loading those rows takes separate queries.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Clinplus
{
    [Table("CRS_REF_RESULT")]
    public partial class CRS_REF_RESULT
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int RESULT_ID { get; set; }

        public int PATIENT_ID { get; set; }

        public int? EDOC_ID { get; set; }

        public int? IMAGE_DOC_ID { get; set; }

        /// <summary>
        /// Plain nullable integers; this model does not define their codes.
        /// </summary>
        public int? RESULT_STATUS { get; set; }

        public int? RESULT_PRIORITY { get; set; }

        /// <summary>
        /// One character at most; nothing in the model limits which character.
        /// </summary>
        [StringLength(1)]
        public string INTERIM_FLAG { get; set; }

        [StringLength(30)]
        public string ASSIGNED_TO_USER { get; set; }

        [StringLength(60)]
        public string ASSIGNED_TO_ROLE { get; set; }

        [StringLength(200)]
        public string DESCRIPTION { get; set; }

        public DateTime? SAVED_DATETIME { get; set; }

        public DateTime? DOCUMENT_DATETIME { get; set; }
    }
}
