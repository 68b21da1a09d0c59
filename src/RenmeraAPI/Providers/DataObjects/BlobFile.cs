namespace RenmeraAPI.Providers.DataObjects
{
    public class BlobFile
    {
        public enum BlobFileType
        {
            Result,
            DICOMImage,
            Pathology,
            ENTIRE,
            CROPPEDJPG
        }
    }
}
