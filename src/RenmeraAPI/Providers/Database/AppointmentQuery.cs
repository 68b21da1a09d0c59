/*
 * Builds deferred IQueryable queries over the unified appointments table and projects the rows to
 * Appointment objects; nothing runs until the caller enumerates. Both public methods add their own
 * filter and share Appointments for the status filter, ordering and projection.
 */
using System;
using System.Linq;
using EF6Model.Superplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Appointments that are not cancelled (status CA), in the order they start.
    /// </summary>
    public class AppointmentQuery : IAppointmentQuery
    {
        private readonly SuperplusDB superplus;

        public AppointmentQuery(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        /// <summary>
        /// The doctor's appointments from the start of fromDate up to toDate, or to the end of fromDate's day.
        /// </summary>
        public IQueryable<Appointment> GetListOfAppointments(string doctorCode, DateTime fromDate, DateTime? toDate)
        {
            DateTime from = fromDate.Date;
            // toDate is an exclusive bound used as given. Example: fromDate 10:30 on the 5th with
            // no toDate covers midnight on the 5th to midnight on the 6th.
            DateTime to = toDate ?? from.AddDays(1);
            return Appointments(superplus.UNIFIED_APPOINTMENTS
                .Where(a => doctorCode != null && a.DOCTOR_CODE.Trim() == doctorCode.Trim() && a.START_POINT >= from && a.START_POINT < to));
        }

        public IQueryable<Appointment> GetNextAppointmentForPatient(int patientId)
        {
            // Every uncancelled appointment from now on, earliest first, so the first element is
            // the next one.
            DateTime now = DateTime.Now;
            return Appointments(superplus.UNIFIED_APPOINTMENTS.Where(a => a.PATIENT_ID == patientId && a.START_POINT >= now));
        }

        private static IQueryable<Appointment> Appointments(IQueryable<UNIFIED_APPOINTMENTS> appointments)
        {
            return appointments
                .Where(a => a.STATUS_CODE == null || a.STATUS_CODE != "CA")
                .OrderBy(a => a.START_POINT)
                .Select(a => new Appointment
                {
                    AppointmentID = a.APPOINTMENT_ID,
                    PatientID = a.PATIENT_ID,
                    PatientName = a.PATIENT_NAME,
                    DoctorCode = a.DOCTOR_CODE,
                    ClinicCode = a.CLINIC_CODE,
                    StartTime = a.START_POINT,
                    EndTime = a.END_POINT,
                    Status = a.STATUS_CODE,
                    Notes = a.NOTES
                });
        }
    }
}
