/*
 * Declares reads of a result's document data, its image documents, and an image document's date
 * and file type.
 */
using System;
using System.Collections.Generic;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IResultDocumentQuery
    {
        ZedDocData GetEDocData(int resultId);
        List<ZedDocData> GetImageDocData(int resultId);
        DateTime? GetImageDocDate(int imageDocId);
        string GetImageDocFileType(int imageId);
    }
}
