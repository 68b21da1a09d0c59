/*
 * A patient's document record: its id, an optional ImageDocID and page number, and a file
 * extension.
 */
namespace RenmeraAPI.DataObjects
{
    public class ZedDocData
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public int? ImageDocID { get; set; }
        public int? PageNo { get; set; }
        public string FileExtension { get; set; }
    }
}
