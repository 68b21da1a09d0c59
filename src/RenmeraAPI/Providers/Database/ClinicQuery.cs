/*
 * Reads the clinics from the Superplus context and maps each active one to a ClinicDetails,
 * optionally narrowed to one clinic code.
 */
using System.Collections.Generic;
using System.Linq;
using EF6Model.Superplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public class ClinicQuery : IClinicQuery
    {
        private readonly SuperplusDB superplus;

        public ClinicQuery(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        /// <summary>
        /// The active clinics, or the active clinic with the given code (padding ignored) when one is given.
        /// </summary>
        public List<ClinicDetails> GetActiveClinics(string clinicCode)
        {
            // A null clinicCode skips the code test and returns every clinic whose ISACTIVE is
            // exactly "Y". Otherwise both codes are trimmed before comparing, so "C1  " matches
            // "C1". No match gives an empty list, not null, and ToList runs the query here.
            return superplus.CLINICS
                .Where(c => c.ISACTIVE == "Y" && (clinicCode == null || c.CLINIC_CODE.Trim() == clinicCode.Trim()))
                .Select(c => new ClinicDetails
                {
                    ClinicCode = c.CLINIC_CODE,
                    ClinicName = c.CLINIC_NAME,
                    Type = c.CLINIC_TYPE,
                    AddressLine1 = c.ADDRESS_LINE_1,
                    AddressLine2 = c.ADDRESS_LINE_2,
                    PostCode = c.POSTCODE,
                    Suburb = c.SUBURB_TOWN,
                    Phone1 = c.PHONE_NUMBER_1,
                    Phone2 = c.PHONE_NUMBER_2,
                    Phone3 = c.PHONE_NUMBER_3,
                    Fax = c.FAX_NUMBER,
                    OpeningTime = c.OPENING_TIME
                })
                .ToList();
        }
    }
}
