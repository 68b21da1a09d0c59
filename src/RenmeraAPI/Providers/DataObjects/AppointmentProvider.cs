/*
 * Builds appointment lists from the appointment query. It pages them in the query itself and marks
 * each returned appointment with whether its patient has encounters and results. The doctor's
 * history groups are looked up once per page and passed to the encounter check, while a patient's
 * next appointment is checked with null groups. GetAppointmentDetailList also adds the total count
 * and the day's schedule slots from the slot provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Appointments marked with whether their patient has history (encounters the doctor's history groups
    /// let the doctor see) and results.
    /// </summary>
    public class AppointmentProvider : IAppointmentProvider
    {
        private readonly IAppointmentQuery appointmentQuery;
        private readonly IDoctorQuery doctorQuery;
        private readonly IResultQuery resultQuery;
        private readonly IEncounterQuery encounterQuery;
        private readonly IScheduleSlotProvider scheduleSlotProvider;
        private readonly ILogger<AppointmentProvider> logger;

        public AppointmentProvider(IAppointmentQuery appointmentQuery, IDoctorQuery doctorQuery, IResultQuery resultQuery,
            IEncounterQuery encounterQuery, IScheduleSlotProvider scheduleSlotProvider, ILogger<AppointmentProvider> logger)
        {
            this.appointmentQuery = appointmentQuery;
            this.doctorQuery = doctorQuery;
            this.resultQuery = resultQuery;
            this.encounterQuery = encounterQuery;
            this.scheduleSlotProvider = scheduleSlotProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns just the requested page, with no total count and no slots.
        /// </summary>
        public List<Appointment> GetListOfAppointments(string doctorCode, DateTime fromDate, int? offset, DateTime? toDate, int limit)
        {
            return Page(doctorCode, appointmentQuery.GetListOfAppointments(doctorCode, fromDate, toDate), offset, limit);
        }

        /// <summary>
        /// A page of the appointments, with the day's start and end taken from the doctor's schedule slots on fromDate.
        /// </summary>
        public AppointmentDetailList GetAppointmentDetailList(string doctorCode, DateTime fromDate, int? offset, DateTime? toDate, int limit)
        {
            // The query stays unexecuted here, so the count and the page below each run against it
            // separately. For example, 23 appointments with offset 20 and limit 5 give TotalCount
            // 23, From 20 and 3 appointments.
            var appointments = appointmentQuery.GetListOfAppointments(doctorCode, fromDate, toDate);
            var slots = scheduleSlotProvider.GetScheduleSlots(doctorCode, fromDate);
            return new AppointmentDetailList
            {
                TotalCount = appointments.Count(),
                From = offset ?? 0,
                Appointments = Page(doctorCode, appointments, offset, limit),
                DayStartTime = slots.Min(s => (DateTime?)s.Start),
                DayEndTime = slots.Max(s => (DateTime?)s.End),
                Slots = slots
            };
        }

        /// <summary>
        /// The patient's next appointment, or null; its history counts encounters of every group.
        /// </summary>
        public Appointment GetNextAppointmentForPatient(int patientId)
        {
            // Only the first row is taken, so the query's ordering decides which appointment
            // counts as next.
            var appointment = appointmentQuery.GetNextAppointmentForPatient(patientId).FirstOrDefault();
            if (appointment != null)
            {
                Mark(appointment, null);
            }
            return appointment;
        }

        /// <summary>
        /// Skips offset rows (0 when offset is null), takes up to limit rows, then marks each one.
        /// Marking makes two query calls per appointment, one for encounters and one for results.
        /// </summary>
        private List<Appointment> Page(string doctorCode, IQueryable<Appointment> appointments, int? offset, int limit)
        {
            // The groups are fetched before paging so that one lookup serves every appointment on
            // the page.
            var groups = doctorQuery.GetDoctorGroupID(doctorCode);
            var page = appointments.Skip(offset ?? 0).Take(limit).ToList();
            page.ForEach(a => Mark(a, groups));
            logger.LogDebug("{Count} appointments for doctor {DoctorCode}", page.Count, doctorCode);
            return page;
        }

        private void Mark(Appointment appointment, List<int> groups)
        {
            // The groups come from Page, or are null when called from
            // GetNextAppointmentForPatient.
            appointment.HasHistory = encounterQuery.PatientHasEncounters(appointment.PatientID, groups);
            appointment.HasResults = resultQuery.PatientHasResults(appointment.PatientID);
        }
    }
}
