using System;

namespace RenmeraAPI.DataObjects
{
    public class PatientHistory
    {
        public int PatientID { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        public int? Age { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeAddressLine2 { get; set; }
        public string HomePostcode { get; set; }
        public string HomeSuburb { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
    }
}
