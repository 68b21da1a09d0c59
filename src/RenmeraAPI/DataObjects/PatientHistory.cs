/*
 * Carries one patient's identity, home address, phones and age together with their next
 * appointment and their lists of encounters, results and recalls. The code gives it no behaviour,
 * so whoever builds it fills each part.
 */
using System;
using System.Collections.Generic;

namespace RenmeraAPI.DataObjects
{
    public class PatientHistory
    {
        public int PatientID { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// Age is stored beside BirthDate and is not computed from it here. Either one may be null
        /// on its own.
        /// </summary>
        public int? Age { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeAddressLine2 { get; set; }
        public string HomePostcode { get; set; }
        public string HomeSuburb { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public Appointment NextAppointment { get; set; }
        public List<PatientEncounter> Encounters { get; set; }
        public List<ResultSummary> Results { get; set; }
        public List<Recall> Recalls { get; set; }
    }
}
