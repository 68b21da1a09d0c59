/*
 * A clinic's details: code, name, type, address, up to three phone numbers, a fax number and an
 * opening time.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class ClinicDetails
    {
        public string ClinicCode { get; set; }
        public string ClinicName { get; set; }
        public string Type { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PostCode { get; set; }
        public string Suburb { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Fax { get; set; }
        /// <summary>
        /// This is a nullable DateTime, so a clinic may have no opening time.
        /// </summary>
        public DateTime? OpeningTime { get; set; }
    }
}
