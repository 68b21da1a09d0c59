using System;
using System.Collections.Generic;
using System.Linq;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class ActiveProvidersProvider : IActiveProvidersProvider
    {
        private readonly IActiveProvidersQuery activeProvidersQuery;

        public ActiveProvidersProvider(IActiveProvidersQuery activeProvidersQuery)
        {
            this.activeProvidersQuery = activeProvidersQuery;
        }

        /// <summary>
        /// Whether a day after the last stats date has ended, so that its count can be made.
        /// </summary>
        public bool IsActiveProviderCountRequired(DateTime lastStatsDate)
        {
            return lastStatsDate.Date.AddDays(1) < DateTime.Today;
        }

        /// <summary>
        /// The number of the doctors (codes compared trimmed) with appointments, invoices or encounters on the date.
        /// </summary>
        public int GetActiveProviderCount(List<string> doctorCodes, DateTime date)
        {
            return activeProvidersQuery.GetUniqueDoctorCodesHavingAppointments(doctorCodes, date)
                .Concat(activeProvidersQuery.GetUniqueDoctorCodesHavingInvoices(doctorCodes, date))
                .Concat(activeProvidersQuery.GetUniqueDoctorCodesHavingClinicalEncounters(doctorCodes, date))
                .Select(c => c.Trim())
                .Distinct()
                .Count();
        }
    }
}
