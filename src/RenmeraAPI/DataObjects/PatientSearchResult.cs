/*
 * One patient found by a search: title, names, gender, birth date, age and home address.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class PatientSearchResult
    {
        /// <summary>
        /// Id, BirthDate and Age are nullable, so a result may lack any of them.
        /// </summary>
        public int? Id { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        public int? Age { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeSuburb { get; set; }
        public string HomePostcode { get; set; }
    }
}
