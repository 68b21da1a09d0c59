/*
 * Gives pages of a doctor's appointments, either alone or with the total count and the day's
 * slots, and gives a patient's next appointment.
 */
using System;
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IAppointmentProvider
    {
        List<Appointment> GetListOfAppointments(string doctorCode, DateTime fromDate, int? offset, DateTime? toDate, int limit);
        AppointmentDetailList GetAppointmentDetailList(string doctorCode, DateTime fromDate, int? offset, DateTime? toDate, int limit);
        Appointment GetNextAppointmentForPatient(int patientId);
    }
}
