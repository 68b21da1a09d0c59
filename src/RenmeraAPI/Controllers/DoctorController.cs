/*
 * Serves the signed-in doctor's own data. Most actions turn the token's user name into a doctor
 * code through DoctorCode, while the details and unread-intramail actions pass the user name
 * itself.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/doctor")]
    public class DoctorController : RenmeraController
    {
        private readonly TreatingDoctorProvider treatingDoctorProvider;
        private readonly DoctorDashboardProvider dashboardProvider;
        private readonly IAppointmentProvider appointmentProvider;
        private readonly IResultSummaryProvider resultSummaryProvider;
        private readonly IIntramailQuery intramailQuery;

        /// <summary>
        /// All five services come from dependency injection, while DoctorCode resolves its query
        /// from the request's services on each use.
        /// </summary>
        public DoctorController(TreatingDoctorProvider treatingDoctorProvider, DoctorDashboardProvider dashboardProvider, IAppointmentProvider appointmentProvider,
            IResultSummaryProvider resultSummaryProvider, IIntramailQuery intramailQuery)
        {
            this.treatingDoctorProvider = treatingDoctorProvider;
            this.dashboardProvider = dashboardProvider;
            this.appointmentProvider = appointmentProvider;
            this.resultSummaryProvider = resultSummaryProvider;
            this.intramailQuery = intramailQuery;
        }

        [HttpGet]
        public ActionResult Details()
        {
            return Ok(treatingDoctorProvider.GetTreatingDoctorDetails(User.Identity.Name));
        }

        [HttpGet("dashboard")]
        public ActionResult Dashboard()
        {
            // Answers 404 when the provider finds no dashboard for the code.
            return Found(dashboardProvider.GetDashboardForDoctor(DoctorCode));
        }

        /// <summary>
        /// A page of the doctor's appointments on the day (today unless given), with the day's schedule slots.
        /// </summary>
        [HttpGet("appointments")]
        public ActionResult Appointments(DateTime? date, int? from, int take = 20)
        {
            // With no date, DateTime.Today is the server's local date, so the day follows the
            // server's clock, not the caller's.
            return Ok(appointmentProvider.GetAppointmentDetailList(DoctorCode, date ?? DateTime.Today, from, null, take));
        }

        [HttpGet("results")]
        public ActionResult Results(int? from, int take = 10)
        {
            // Pages of ten by default; from is passed on as given, and is null when the caller
            // omits it.
            return Ok(resultSummaryProvider.GetCurrentResultSummariesForDoctor(DoctorCode, from, take));
        }

        [HttpGet("results/count")]
        public ActionResult ResultCount()
        {
            return Ok(resultSummaryProvider.GetDoctorResultCount(DoctorCode));
        }

        [HttpGet("intramail/unread")]
        public ActionResult UnreadIntramail()
        {
            // Looks up by user name, not by doctor code.
            return Ok(intramailQuery.GetUnreadIntramailCount(User.Identity.Name));
        }
    }
}
