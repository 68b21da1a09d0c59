/*
 * One page of a result document: its ids, page number and MIME type.
 */
namespace RenmeraAPI.DataObjects
{
    public class ResultPage
    {
        public int PatientID { get; set; }
        public int DocumentID { get; set; }
        public int PageNo { get; set; }
        public string MimeType { get; set; }
    }
}
