/*
 * A treating doctor's details: names, home address and phone numbers, doctor type, company,
 * qualifications, prescriber number and email, with the doctor's locations.
 */
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    public class TreatingDoctor
    {
        public string DoctorCode { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeAddressLine2 { get; set; }
        public string HomeSuburbTown { get; set; }
        public string HomePostcode { get; set; }
        public string HomePhoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string DoctorTypeDescription { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string Quals { get; set; }
        public string PrescriberNo { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Each location holds its own doctor code next to a clinic code and a provider number, and
        /// the list stays null unless it is set.
        /// </summary>
        public List<TreatingDoctorLocation> TreatingDoctorLocations { get; set; }
    }
}
