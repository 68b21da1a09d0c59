/*
 * Decides whether a new daily count of active doctors is due, and makes that count for a given
 * date.
 */
using System;
using System.Collections.Generic;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IActiveProvidersProvider
    {
        bool IsActiveProviderCountRequired(DateTime lastStatsDate);
        int GetActiveProviderCount(List<string> doctorCodes, DateTime date);
    }
}
