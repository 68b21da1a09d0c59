/*
 * Maps an appointment keyed by APPOINTMENT_ID, tying a patient to a doctor, a clinic and an
 * optional resource, with start and end points, a two-character status, the patient's name and
 * notes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("UNIFIED_APPOINTMENTS")]
    public partial class UNIFIED_APPOINTMENTS
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int APPOINTMENT_ID { get; set; }

        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        public int? RESOURCE_ID { get; set; }

        public int PATIENT_ID { get; set; }

        public DateTime? START_POINT { get; set; }

        public DateTime? END_POINT { get; set; }

        [StringLength(2)]
        public string STATUS_CODE { get; set; }

        /// <summary>
        /// Stored beside PATIENT_ID and sized 62 like TREATING_DOCTORS.NAME; this class does not
        /// refresh it from PATIENT.
        /// </summary>
        [StringLength(62)]
        public string PATIENT_NAME { get; set; }

        public string NOTES { get; set; }
    }
}
