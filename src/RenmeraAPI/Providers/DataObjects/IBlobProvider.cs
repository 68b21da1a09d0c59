/*
 * Lists the blobs of a patient's document, and reads either one result segment's blob or an image
 * file of a given kind.
 */
using System.Collections.Generic;
using System.IO;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IBlobProvider
    {
        List<BlobSummary> GetBlobSummaries(int patientId, int documentId, BlobFile.BlobFileType type);
        BlobFile GetResultBlob(int patientId, int documentId, int sequence);
        Stream GetBlobFile(int patientId, int documentId, BlobFile.BlobFileType type);
    }
}
