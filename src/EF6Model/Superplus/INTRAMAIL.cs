/*
 * Maps an INTRAMAIL message keyed by MAIL_ID, with its text, sender, subject, creation time, an
 * optional linked patient id and two one-character flags. MAIL_TO rows share the MAIL_ID column,
 * but no relationship between the two is declared.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("INTRAMAIL")]
    public partial class INTRAMAIL
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MAIL_ID { get; set; }

        public string MESG { get; set; }

        [StringLength(30)]
        public string SENDER_NAME { get; set; }

        [StringLength(100)]
        public string SUBJECT { get; set; }

        public DateTime? MESG_CREATE_TIME { get; set; }

        public int? LINKED_PATIENT_ID { get; set; }

        [StringLength(1)]
        public string IS_IN_PATIENT_HISTORY { get; set; }

        /// <summary>
        /// Separate from the column of the same name in MAIL_TO, which is kept per receiver.
        /// </summary>
        [StringLength(1)]
        public string MARKED_AS_DELETED { get; set; }
    }
}
