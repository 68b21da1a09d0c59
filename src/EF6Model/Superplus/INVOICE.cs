/*
 * Maps an INVOICES row keyed by the caller-assigned INVOICE_NUMBER, with a three-character
 * treating doctor code and an optional invoice date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EF6Model.Superplus
{
    [Table("INVOICES")]
    public partial class INVOICE
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int INVOICE_NUMBER { get; set; }

        [StringLength(3)]
        public string TREATING_DOCTOR_CODE { get; set; }

        public DateTime? INVOICE_DATE { get; set; }
    }
}
