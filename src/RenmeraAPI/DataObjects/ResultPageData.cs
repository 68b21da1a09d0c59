namespace RenmeraAPI.DataObjects
{
    /// <summary>
    /// A page's contents, base64, and their MIME type.
    /// </summary>
    public class ResultPageData
    {
        public string MimeType { get; set; }
        /// <summary>
        /// Data is base64 text, so binary pages must be decoded before use.
        /// </summary>
        public string Data { get; set; }
    }
}
