namespace RenmeraAPI.DataObjects.BlobFile
{
    /// <summary>
    /// Where a result's pages come from: its image documents or its e-document.
    /// </summary>
    public enum BlobFileType
    {
        Results,
        EDoc
    }
}
