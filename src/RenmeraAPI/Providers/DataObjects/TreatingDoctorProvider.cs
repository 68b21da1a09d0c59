/*
 * Looks up the doctor code for a signed-in user name and, when there is one, returns that doctor's
 * details from the doctor query.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Providers.DataObjects
{
    public class TreatingDoctorProvider
    {
        private readonly IDoctorQuery doctorQuery;
        private readonly ILogger<TreatingDoctorProvider> logger;

        public TreatingDoctorProvider(IDoctorQuery doctorQuery, ILogger<TreatingDoctorProvider> logger)
        {
            this.doctorQuery = doctorQuery;
            this.logger = logger;
        }

        /// <summary>
        /// The details of the doctor signed in under the user name; empty when the user is no doctor.
        /// </summary>
        public List<TreatingDoctor> GetTreatingDoctorDetails(string userName)
        {
            string doctorCode = doctorQuery.GetDoctorCodeFromUsername(userName);
            // A blank or whitespace-only code counts as no code, so details are never looked up
            // for it.
            if (string.IsNullOrWhiteSpace(doctorCode))
            {
                logger.LogWarning("User {UserName} has no doctor code", userName);
                return new List<TreatingDoctor>();
            }
            return doctorQuery.GetDoctorDetails(doctorCode);
        }
    }
}
