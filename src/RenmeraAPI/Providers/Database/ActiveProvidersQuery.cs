/*
 * Answers day-level activity lookups across two database contexts: appointments and invoices come
 * from Superplus, clinical encounters from Clinplus. Each lookup trims the stored code before
 * matching it against the list, and returns each matching code once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EF6Model.Clinplus;
using EF6Model.Superplus;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Which of the given doctors (codes without padding) had appointments, invoices or clinical encounters on a day.
    /// </summary>
    public class ActiveProvidersQuery : IActiveProvidersQuery
    {
        private readonly SuperplusDB superplus;
        private readonly ClinplusDB clinplus;

        public ActiveProvidersQuery(SuperplusDB superplus, ClinplusDB clinplus)
        {
            this.superplus = superplus;
            this.clinplus = clinplus;
        }

        public DateTime? GetLastStatsDate()
        {
            // First throws when LIC_DATABASE is empty; otherwise the first row's stats date is
            // returned, which may be null.
            return superplus.LIC_DATABASE.Select(l => l.STATS_DATE).First();
        }

        public List<string> GetUniqueDoctorCodesHavingAppointments(List<string> doctorCodes, DateTime date)
        {
            // The window runs from date up to but not including one day later: at midnight that is
            // one whole day, at 09:00 it runs to 09:00 the next day.
            DateTime nextDay = date.AddDays(1);
            // Appointments with status CA are dropped; those with no status still count.
            return superplus.UNIFIED_APPOINTMENTS
                .Where(a => doctorCodes.Contains(a.DOCTOR_CODE.Trim()) && a.START_POINT >= date && a.START_POINT < nextDay
                    && (a.STATUS_CODE == null || a.STATUS_CODE != "CA"))
                .Select(a => a.DOCTOR_CODE.Trim())
                .Distinct()
                .ToList();
        }

        public List<string> GetUniqueDoctorCodesHavingInvoices(List<string> doctorCodes, DateTime date)
        {
            DateTime nextDay = date.AddDays(1);
            // Invoices match on the treating doctor code.
            return superplus.INVOICES
                .Where(i => doctorCodes.Contains(i.TREATING_DOCTOR_CODE.Trim()) && i.INVOICE_DATE >= date && i.INVOICE_DATE < nextDay)
                .Select(i => i.TREATING_DOCTOR_CODE.Trim())
                .Distinct()
                .ToList();
        }

        public List<string> GetUniqueDoctorCodesHavingClinicalEncounters(List<string> doctorCodes, DateTime date)
        {
            DateTime nextDay = date.AddDays(1);
            return clinplus.CRS_ENCOUNTER
                .Where(e => doctorCodes.Contains(e.DOCTOR_CODE.Trim()) && e.START_DATETIME >= date && e.START_DATETIME < nextDay)
                .Select(e => e.DOCTOR_CODE.Trim())
                .Distinct()
                .ToList();
        }
    }
}
