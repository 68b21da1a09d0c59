/*
 * Declares the lookup of a doctor's schedule slots for one date.
 */
using System;
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IScheduleSlotProvider
    {
        List<ScheduleSlot> GetScheduleSlots(string doctorCode, DateTime date);
    }
}
