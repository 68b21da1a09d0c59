/*
 * One slot of a doctor's schedule: its start, end and type description.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class ScheduleSlot
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string TypeDescription { get; set; }
    }
}
