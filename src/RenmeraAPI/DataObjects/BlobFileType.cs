namespace RenmeraAPI.DataObjects.BlobFile
{
    /// <summary>
    /// Where a result's pages come from: its image documents or its e-document. The numbers are those of the
    /// result summary's DocumentType (DICOMImage, Result), which the client hands back as the type.
    /// </summary>
    public enum BlobFileType
    {
        /// <summary>
        /// These values follow the provider enum, so renumbering it changes what clients must send.
        /// </summary>
        Results = (int)Providers.DataObjects.BlobFile.BlobFileType.DICOMImage,
        EDoc = (int)Providers.DataObjects.BlobFile.BlobFileType.Result
    }
}
