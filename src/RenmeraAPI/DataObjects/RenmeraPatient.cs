/*
 * Holds one patient's full record as plain properties with no behaviour. It covers IHI with its
 * record and number statuses, the Medicare, health care card and DVA numbers with their expiry
 * dates, names and title, birth date and age, contact details, home and mailing addresses, a
 * status code, and emergency contact and next-of-kin details.
 */
using System;

namespace RenmeraAPI.DataObjects
{
    public class RenmeraPatient
    {
        /// <summary>
        /// Id, the IHI statuses, the expiry dates, BirthDate and Age are nullable, so each can be
        /// left absent instead of holding a default such as 0 or DateTime.MinValue.
        /// </summary>
        public int? Id { get; set; }
        public string Ihi { get; set; }
        public int? IhiRecordStatus { get; set; }
        public int? IhiNumberStatus { get; set; }
        public string MedicareNumber { get; set; }
        public DateTime? MedicareNumberExpiry { get; set; }
        public string HealthCareCard { get; set; }
        public DateTime? HealthCareCardExpiry { get; set; }
        public string DvaNumber { get; set; }
        public DateTime? DvaNumberExpiry { get; set; }
        public string Gender { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Title { get; set; }
        public string Initial { get; set; }
        public string PopularName { get; set; }
        public DateTime? BirthDate { get; set; }
        /// <summary>
        /// Nothing here derives Age from BirthDate, so keeping the two consistent rests with the
        /// code that fills the object.
        /// </summary>
        public int? Age { get; set; }
        public string AtsiStatus { get; set; }
        public string Email { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string PreferredContact { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeAddressLine2 { get; set; }
        public string HomePostcode { get; set; }
        public string HomeSuburb { get; set; }
        public string MailingAddressLine1 { get; set; }
        public string MailingAddressLine2 { get; set; }
        public string MailingPostcode { get; set; }
        public string MailingSuburb { get; set; }
        public string StatusCode { get; set; }
        public string EmergencyContactName { get; set; }
        public string EmergencyContactHomePhone { get; set; }
        public string EmergencyContactMobilePhone { get; set; }
        public string EmergencyContactWorkPhone { get; set; }
        public string NextOfKin { get; set; }
        public string NextOfKinRelationship { get; set; }
        public string NextOfKinHomePhone { get; set; }
        public string NextOfKinMobilePhone { get; set; }
        public string NextOfKinWorkPhone { get; set; }
    }
}
