using System;
using System.Collections.Generic;
using System.Linq;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class ScheduleSlotProvider : IScheduleSlotProvider
    {
        private readonly IDoctorQuery doctorQuery;

        public ScheduleSlotProvider(IDoctorQuery doctorQuery)
        {
            this.doctorQuery = doctorQuery;
        }

        /// <summary>
        /// The slots of the doctor's schedules on the date, in order. A schedule repeats every DAYS_TO_REPEAT days (if set) from
        /// its BEGIN_DATE; its DAILY_SCHEDULES with the day's index (DAY_ID, from 0) are cut into slots of their interval
        /// in minutes, the last one ending at the block's end. A block without an interval is one slot.
        /// </summary>
        public List<ScheduleSlot> GetScheduleSlots(string doctorCode, DateTime date)
        {
            var slots = new List<ScheduleSlot>();
            foreach (var schedule in doctorQuery.GetDoctorSchedulesAtClinic(doctorCode?.ToUpper(), date))
            {
                int day = (date.Date - schedule.BEGIN_DATE.Value.Date).Days;
                day = schedule.DAYS_TO_REPEAT > 0 ? day % schedule.DAYS_TO_REPEAT.Value : day;
                foreach (var block in schedule.DAILY_SCHEDULES.Where(d => d.DAY_ID == day))
                {
                    DateTime end = date.Date + block.END_TIME.TimeOfDay;
                    DateTime start = date.Date + block.START_TIME.TimeOfDay;
                    TimeSpan interval = block.INTERVAL > 0 ? TimeSpan.FromMinutes(block.INTERVAL.Value) : end - start;
                    for (; start < end; start += interval)
                    {
                        slots.Add(new ScheduleSlot
                        {
                            Start = start,
                            End = start + interval < end ? start + interval : end,
                            TypeDescription = block.APPOINTMENT_ACTIVITY_TYPES?.DESCRIPTION
                        });
                    }
                }
            }
            return slots.OrderBy(s => s.Start).ToList();
        }
    }
}
