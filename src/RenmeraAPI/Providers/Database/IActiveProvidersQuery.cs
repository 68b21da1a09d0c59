/*
 * Declares queries that narrow a list of doctor codes to those with appointments, invoices or
 * clinical encounters for a date, plus the last stats date.
 */
using System;
using System.Collections.Generic;

namespace RenmeraAPI.Providers.Database
{
    public interface IActiveProvidersQuery
    {
        DateTime? GetLastStatsDate();
        List<string> GetUniqueDoctorCodesHavingAppointments(List<string> doctorCodes, DateTime date);
        List<string> GetUniqueDoctorCodesHavingInvoices(List<string> doctorCodes, DateTime date);
        List<string> GetUniqueDoctorCodesHavingClinicalEncounters(List<string> doctorCodes, DateTime date);
    }
}
