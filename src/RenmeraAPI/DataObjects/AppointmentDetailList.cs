using System;
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    /// <summary>
    /// A page of a doctor's appointments, with the count of all of them, the day's schedule slots and their first and last times.
    /// </summary>
    public class AppointmentDetailList
    {
        public int TotalCount { get; set; }
        public int From { get; set; }
        public List<Appointment> Appointments { get; set; }
        public DateTime? DayStartTime { get; set; }
        public DateTime? DayEndTime { get; set; }
        public List<ScheduleSlot> Slots { get; set; }
    }
}
