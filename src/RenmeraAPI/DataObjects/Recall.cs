/*
 * A patient's recall, with clinic and doctor codes, creation and maturity dates, recall type and
 * notes.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class Recall
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string ClinicCode { get; set; }
        public string DoctorCode { get; set; }
        /// <summary>
        /// Both dates and RecallTypeId are nullable, so a recall may lack them.
        /// </summary>
        public DateTime? CreationDate { get; set; }
        public DateTime? MaturityDate { get; set; }
        public int? RecallTypeId { get; set; }
        public string RecallType { get; set; }
        public string Notes { get; set; }
    }
}
