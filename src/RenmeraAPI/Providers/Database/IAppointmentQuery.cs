/*
 * Declares appointment lookups returned as IQueryable, so callers can add filters or paging before
 * the query runs.
 */
using System;
using System.Linq;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IAppointmentQuery
    {
        IQueryable<Appointment> GetListOfAppointments(string doctorCode, DateTime fromDate, DateTime? toDate);
        IQueryable<Appointment> GetNextAppointmentForPatient(int patientId);
    }
}
