/*
 * The data of one appointment; the start and end times are nullable, so either may be absent.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class Appointment
    {
        public int AppointmentID { get; set; }
        public int PatientID { get; set; }
        public string PatientName { get; set; }
        public string DoctorCode { get; set; }
        public string ClinicCode { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Status { get; set; }
        public string Notes { get; set; }
        public bool HasHistory { get; set; }
        public bool HasResults { get; set; }
    }
}
