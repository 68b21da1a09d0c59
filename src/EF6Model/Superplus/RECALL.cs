/*
 * Maps a RECALLS row for a patient, clinic and doctor, with creation and maturity dates, notes, a
 * one-character ON_GOING flag and a recall type reached through the RECALL_TYPES navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("RECALLS")]
    public partial class RECALL
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int RECALL_ID { get; set; }

        public int PATIENT_ID { get; set; }

        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        public DateTime? CREATION_DATE { get; set; }

        public DateTime? MATURITY_DATE { get; set; }

        /// <summary>
        /// Nullable foreign key named by the attribute below, so a recall may have no type.
        /// </summary>
        public int? RECALL_TYPE_ID { get; set; }

        public string NOTES { get; set; }

        /// <summary>
        /// One character; this model does not check its value.
        /// </summary>
        [StringLength(1)]
        public string ON_GOING { get; set; }

        [ForeignKey("RECALL_TYPE_ID")]
        public virtual RECALL_TYPES RECALL_TYPES { get; set; }
    }
}
