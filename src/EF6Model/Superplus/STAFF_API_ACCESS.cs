/*
 * Maps a STAFF_API_ACCESS row keyed by ID for one staff member, with an API key, an OTP_REQUIRED
 * flag, an OTP_CODE with its expiry and a disable date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("STAFF_API_ACCESS")]
    public partial class STAFF_API_ACCESS
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ID { get; set; }

        [StringLength(10)]
        public string STAFF_ID { get; set; }

        [StringLength(100)]
        public string API_KEY { get; set; }

        [StringLength(1)]
        public string OTP_REQUIRED { get; set; }

        [StringLength(6)]
        public string OTP_CODE { get; set; }

        public DateTime? OTP_EXPIRY { get; set; }

        public DateTime? DATE_DISABLED { get; set; }

        /// <summary>
        /// The STAFF_ID foreign key is not part of this row's key, so one staff member can own
        /// several rows here, each reaching that staff member through this navigation.
        /// </summary>
        [ForeignKey("STAFF_ID")]
        public virtual STAFF STAFF { get; set; }
    }
}
