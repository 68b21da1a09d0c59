/*
 * Maps a STAFF member keyed by a ten-character STAFF_ID, with a user name, a password hash, a
 * doctor code, an active flag, a group id, a phone and a many-to-many set of roles.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("STAFF")]
    public partial class STAFF
    {
        [Key]
        [StringLength(10)]
        public string STAFF_ID { get; set; }

        [StringLength(30)]
        public string USER_NAME { get; set; }

        [StringLength(200)]
        public string PASSWORD_HASH { get; set; }

        [StringLength(3)]
        public string DOCTOR_CODE { get; set; }

        [StringLength(1)]
        public string IS_ACTIVE { get; set; }

        public int? CLINICAL_HIST_GROUP_ID { get; set; }

        [StringLength(20)]
        public string MOBILE_PHONE { get; set; }

        /// <summary>
        /// Backed by STAFF_ROLES rows pairing STAFF_ID with ROLE_ID, as mapped in SuperplusDB;
        /// adding a ROLE here inserts a join row on save.
        /// </summary>
        public virtual ICollection<ROLE> ROLES { get; set; }
    }
}
