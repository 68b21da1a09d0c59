/*
 * Maps a PATIENTS row into the PATIENT class, keyed by a caller-assigned PATIENT_ID, holding
 * identifiers with their expiry dates, names, birth date and age, phones, home and mailing
 * addresses, emergency and NOK contacts, and a preferred contact method with its lookup
 * navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("PATIENTS")]
    public partial class PATIENT
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None, EF sends this value on insert, so two new patients
        /// with the same id clash when saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PATIENT_ID { get; set; }

        /// <summary>
        /// Sixteen characters at most; EF validation rejects a longer value at SaveChanges before
        /// any SQL runs.
        /// </summary>
        [StringLength(16)]
        public string EHEALTHID { get; set; }

        /// <summary>
        /// Nullable status codes; their values are not defined in this model.
        /// </summary>
        public int? EHEALTHID_RECORD_STATUS { get; set; }

        public int? EHEALTHID_NUMBER_STATUS { get; set; }

        /// <summary>
        /// Up to 12 characters, checked by EF validation at SaveChanges.
        /// </summary>
        [StringLength(12)]
        public string MEDICARE_NUMBER { get; set; }

        public DateTime? MEDICARE_NUMBER_EXPIRY { get; set; }

        [StringLength(20)]
        public string PATIENT_HEALTH_CARE_CARD { get; set; }

        public DateTime? PATIENT_HLTH_CARE_CARD_EX_DATE { get; set; }

        [StringLength(20)]
        public string VETERAN_AFFAIRS_NUMBER { get; set; }

        public DateTime? VETERAN_FILE_NUMBER_EXPIRY_DATE { get; set; }

        /// <summary>
        /// One character at most; this model does not limit which character.
        /// </summary>
        [StringLength(1)]
        public string GENDER { get; set; }

        [StringLength(30)]
        public string GIVEN_NAME { get; set; }

        [StringLength(30)]
        public string FAMILY_NAME { get; set; }

        [StringLength(10)]
        public string TITLE { get; set; }

        [StringLength(1)]
        public string INITIAL { get; set; }

        [StringLength(30)]
        public string POPULAR_NAME { get; set; }

        public DateTime? DATE_OF_BIRTH { get; set; }

        /// <summary>
        /// AGE is stored apart from DATE_OF_BIRTH; nothing in this class derives one from the
        /// other.
        /// </summary>
        public int? AGE { get; set; }

        [StringLength(10)]
        public string ATSI { get; set; }

        [StringLength(60)]
        public string EMAIL_ADDRESS { get; set; }

        [StringLength(20)]
        public string HOME_PHONE { get; set; }

        [StringLength(20)]
        public string WORK_PHONE { get; set; }

        [StringLength(20)]
        public string MOBILE_PHONE { get; set; }

        /// <summary>
        /// Foreign key for the LUCONTACTMETHOD navigation below; null leaves the navigation null.
        /// </summary>
        public int? PREFERRED_CONTACT_METHOD { get; set; }

        [StringLength(40)]
        public string HOME_ADDRESS_LINE_1 { get; set; }

        [StringLength(40)]
        public string HOME_ADDRESS_LINE_2 { get; set; }

        [StringLength(10)]
        public string HOME_POSTCODE { get; set; }

        [StringLength(40)]
        public string HOME_SUBURB_TOWN { get; set; }

        /// <summary>
        /// The mailing address is held separately from the home address; this class does not copy
        /// one into the other.
        /// </summary>
        [StringLength(40)]
        public string MAILING_ADDRESS_LINE_1 { get; set; }

        [StringLength(40)]
        public string MAILING_ADDRESS_LINE_2 { get; set; }

        [StringLength(10)]
        public string MAILING_POSTCODE { get; set; }

        [StringLength(40)]
        public string MAILING_SUBURB_TOWN { get; set; }

        /// <summary>
        /// Three characters at most.
        /// </summary>
        [StringLength(3)]
        public string STATUS_CODE { get; set; }

        [StringLength(60)]
        public string EMERG_CONTACT_NAME { get; set; }

        [StringLength(20)]
        public string EMERG_CONTACT_HOME_PHONE { get; set; }

        [StringLength(20)]
        public string EMERG_CONTACT_MOBILE_PHONE { get; set; }

        [StringLength(20)]
        public string EMERG_CONTACT_WORK_PHONE { get; set; }

        /// <summary>
        /// The NOK fields form a second contact set beside the EMERG_CONTACT fields above.
        /// </summary>
        [StringLength(60)]
        public string NOK_NAME { get; set; }

        [StringLength(30)]
        public string NOK_RELATIONSHIP { get; set; }

        [StringLength(20)]
        public string NOK_HOME_PHONE { get; set; }

        [StringLength(20)]
        public string NOK_MOBILE_PHONE { get; set; }

        [StringLength(20)]
        public string NOK_WORK_PHONE { get; set; }

        /// <summary>
        /// Virtual so EF can lazy-load the lookup row when proxies are enabled; assigning it
        /// updates PREFERRED_CONTACT_METHOD when EF detects changes.
        /// </summary>
        [ForeignKey("PREFERRED_CONTACT_METHOD")]
        public virtual LUCONTACTMETHOD LUCONTACTMETHOD { get; set; }
    }
}
