using System.Collections.Generic;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class ClinicDetailsProvider
    {
        private readonly IClinicQuery clinicQuery;

        public ClinicDetailsProvider(IClinicQuery clinicQuery)
        {
            this.clinicQuery = clinicQuery;
        }

        /// <summary>
        /// The active clinics, or the one with the code (in any case) when a code is given.
        /// </summary>
        public List<ClinicDetails> GetActiveClinics(string clinicCode)
        {
            return clinicQuery.GetActiveClinics(clinicCode?.ToUpper());
        }
    }
}
