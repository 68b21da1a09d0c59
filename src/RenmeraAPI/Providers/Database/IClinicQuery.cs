/*
 * Declares the lookup of active clinics, either all of them or one by code.
 */
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IClinicQuery
    {
        List<ClinicDetails> GetActiveClinics(string clinicCode);
    }
}
