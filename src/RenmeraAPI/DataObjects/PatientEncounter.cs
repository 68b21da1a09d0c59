/*
 * A patient's encounter, with the doctor who held it, its start and end, and the segments it is
 * made of.
 */
using System;
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    public class PatientEncounter
    {
        public int EncounterID { get; set; }
        public int PatientID { get; set; }
        public string PatientName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Duration is a nullable DateTime, not a TimeSpan.
        /// </summary>
        public DateTime? Duration { get; set; }
        public string DoctorCode { get; set; }
        public string DoctorName { get; set; }
        public List<EncounterSegment> Segments { get; set; }
    }
}
