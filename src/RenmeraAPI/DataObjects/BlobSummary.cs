namespace RenmeraAPI.DataObjects
{
    /// <summary>
    /// One blob of a document: an OBX segment of a result, or the file of an image document.
    /// </summary>
    public class BlobSummary
    {
        public int PatientID { get; set; }
        public int DocumentID { get; set; }
        public int DocumentSequence { get; set; }
        public string FileType { get; set; }
    }
}
