/*
 * Fills a doctor's dashboard. The doctor query gives the base record, the appointment provider
 * adds today's first appointments with the day's slots, and the result provider adds the count of
 * current results.
 */
using System;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class DoctorDashboardProvider
    {
        /// <summary>
        /// Caps the appointments shown on the dashboard, while the list's TotalCount still counts
        /// everything the query returns.
        /// </summary>
        private const int CDashboardAppointments = 5;

        private readonly IDoctorQuery doctorQuery;
        private readonly IAppointmentProvider appointmentProvider;
        private readonly IResultSummaryProvider resultSummaryProvider;

        public DoctorDashboardProvider(IDoctorQuery doctorQuery, IAppointmentProvider appointmentProvider, IResultSummaryProvider resultSummaryProvider)
        {
            this.doctorQuery = doctorQuery;
            this.appointmentProvider = appointmentProvider;
            this.resultSummaryProvider = resultSummaryProvider;
        }

        /// <summary>
        /// The doctor's dashboard with the first of today's appointments and the count of current results; null for an unknown doctor.
        /// </summary>
        public DoctorDashboard GetDashboardForDoctor(string doctorCode)
        {
            var dashboard = doctorQuery.GetDashboard(doctorCode);
            if (dashboard != null)
            {
                // A null offset starts at the first appointment, and a null toDate is passed
                // unchanged to the query.
                dashboard.Appointments = appointmentProvider.GetAppointmentDetailList(doctorCode, DateTime.Today, null, null, CDashboardAppointments);
                dashboard.ResultCount = resultSummaryProvider.GetDoctorResultCount(doctorCode);
            }
            return dashboard;
        }
    }
}
