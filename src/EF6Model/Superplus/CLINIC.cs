/*
 * Maps a CLINICS row into the singular class CLINIC, as the Table attribute names the table; each
 * clinic is keyed by a three-character CLINIC_CODE and holds address, phone and fax details, an
 * opening time, an active flag and a default contact method id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("CLINICS")]
    public partial class CLINIC
    {
        /// <summary>
        /// A string key with no generation, so each clinic needs its code set before insert; a
        /// four-character code fails validation at SaveChanges.
        /// </summary>
        [Key]
        [StringLength(3)]
        public string CLINIC_CODE { get; set; }

        [StringLength(60)]
        public string CLINIC_NAME { get; set; }

        [StringLength(30)]
        public string CLINIC_TYPE { get; set; }

        [StringLength(40)]
        public string ADDRESS_LINE_1 { get; set; }

        [StringLength(40)]
        public string ADDRESS_LINE_2 { get; set; }

        [StringLength(10)]
        public string POSTCODE { get; set; }

        [StringLength(40)]
        public string SUBURB_TOWN { get; set; }

        [StringLength(20)]
        public string PHONE_NUMBER_1 { get; set; }

        [StringLength(20)]
        public string PHONE_NUMBER_2 { get; set; }

        [StringLength(20)]
        public string PHONE_NUMBER_3 { get; set; }

        [StringLength(20)]
        public string FAX_NUMBER { get; set; }

        public DateTime? OPENING_TIME { get; set; }

        /// <summary>
        /// One character; this model does not check its value.
        /// </summary>
        [StringLength(1)]
        public string ISACTIVE { get; set; }

        /// <summary>
        /// Holds a LUCONTACTMETHOD ID by value only; unlike PATIENT.PREFERRED_CONTACT_METHOD, no
        /// navigation or foreign key is declared.
        /// </summary>
        public int? DEFAULTPREFERREDCONTACTMETHOD { get; set; }
    }
}
