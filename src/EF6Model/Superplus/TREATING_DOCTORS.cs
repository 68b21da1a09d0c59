/*
 * Maps a TREATING_DOCTORS row keyed by a three-character DOCTOR_CODE, with title and names, home
 * address and phones, type, company, a combined NAME, qualifications, prescriber number, email and
 * an active flag. Three-character DOCTOR_CODE columns also appear in SCHEDULE, RECALL and
 * UNIFIED_APPOINTMENTS, but no relationship to them is declared, so queries must join them
 * explicitly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("TREATING_DOCTORS")]
    public partial class TREATING_DOCTORS
    {
        [Key]
        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [StringLength(10)]
        public string TITLE { get; set; }

        [StringLength(30)]
        public string GIVEN_NAME { get; set; }

        [StringLength(30)]
        public string FAMILY_NAME { get; set; }

        [StringLength(40)]
        public string HOME_ADDRESS_LINE_1 { get; set; }

        [StringLength(40)]
        public string HOME_ADDRESS_LINE_2 { get; set; }

        [StringLength(40)]
        public string HOME_SUBURB_TOWN { get; set; }

        [StringLength(10)]
        public string HOME_POSTCODE { get; set; }

        [StringLength(20)]
        public string HOME_PHONE_NUMBER { get; set; }

        [StringLength(20)]
        public string HOME_FAX_NUMBER { get; set; }

        [StringLength(20)]
        public string MOBILE_PHONE_NUMBER { get; set; }

        [StringLength(40)]
        public string DOCTOR_TYPE_DESCRIPTION { get; set; }

        [StringLength(60)]
        public string COMPANY_NAME { get; set; }

        /// <summary>
        /// Allows 62 characters, two more than the 30 + 30 of GIVEN_NAME and FAMILY_NAME; nothing
        /// in this class builds it from them.
        /// </summary>
        [StringLength(62)]
        public string NAME { get; set; }

        [StringLength(60)]
        public string QUALS { get; set; }

        [StringLength(20)]
        public string PRESCRIBER_NO { get; set; }

        [StringLength(60)]
        public string EMAIL { get; set; }

        /// <summary>
        /// One character; this model does not check its value.
        /// </summary>
        [StringLength(1)]
        public string IS_ACTIVE { get; set; }
    }
}
