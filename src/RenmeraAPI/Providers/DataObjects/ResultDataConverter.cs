/*
 * The page-list methods build ResultPage entries that the data methods later serve by patient,
 * document and page number. The numbering here (blob sequence for e-documents, 1-based directory
 * number for TIFFs, 1 for single images) must therefore match what the data methods expect. Each
 * data method reads its blob afresh and returns null when it is missing. All output, HTML text and
 * image bytes alike, leaves as base64 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using BitMiracle.LibTiff.Classic;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;
using RtfPipe;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace RenmeraAPI.Providers.DataObjects
{
    /// <summary>
    /// Turns documents into pages an app can show, their data base64: RTF and PDF as HTML, JPEG as it is,
    /// BMP and each TIFF page as PNG. Images are read from their CROPPEDJPG blob.
    /// </summary>
    public class ResultDataConverter : IResultDataConvertor
    {
        private const string RtfType = "application/rtf";
        private const string PdfType = "application/pdf";
        private readonly IBlobProvider blobProvider;
        private readonly ILogger<ResultDataConverter> logger;

        /// <summary>
        /// Static, so the provider is registered once per process before any instance is made.
        /// </summary>
        static ResultDataConverter()
        {
            // RTF names Windows code pages (ansicpg1252), which .NET reads only with this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ResultDataConverter(IBlobProvider blobProvider, ILogger<ResultDataConverter> logger)
        {
            this.blobProvider = blobProvider;
            this.logger = logger;
        }

        public string ConvertRTFToHTML(Stream rtf)
        {
            return Base64(Rtf.ToHtml(rtf));
        }

        /// <summary>
        /// The text of each page, in reading order, as plain HTML.
        /// </summary>
        public string ConvertPDFToHTML(Stream pdf)
        {
            // Each page's text sits in its own pre block so line breaks and spacing survive;
            // HtmlEncode keeps text such as "<" from being read as markup.
            var html = new StringBuilder("<html><body>");
            using (var document = PdfDocument.Open(pdf))
            {
                foreach (var page in document.GetPages())
                {
                    html.Append("<pre>").Append(WebUtility.HtmlEncode(ContentOrderTextExtractor.GetText(page))).Append("</pre>");
                }
            }
            return Base64(html.Append("</body></html>").ToString());
        }

        /// <summary>
        /// A page for each blob of the e-document.
        /// </summary>
        public void CreateEDocPages(ZedDocData edocData, List<ResultPage> pages)
        {
            // Only ENTIRE blobs are listed; each keeps its own sequence number as its page number.
            foreach (var blob in blobProvider.GetBlobSummaries(edocData.PatientId, edocData.Id, BlobFile.BlobFileType.ENTIRE))
            {
                pages.Add(Page(blob.PatientID, blob.DocumentID, blob.DocumentSequence, PageType(blob.FileType)));
            }
        }

        public List<ResultPage> GetResultPagesForTiff(int patientId, int documentId)
        {
            // A using block on a null Tiff is allowed and disposes nothing, so a missing blob
            // gives zero pages.
            using (var tiff = OpenTiff(patientId, documentId))
            {
                int count = tiff == null ? 0 : tiff.NumberOfDirectories();
                // Pages run from 1; a three-directory TIFF gives pages 1, 2 and 3.
                return Enumerable.Range(1, count).Select(n => Page(patientId, documentId, n, "image/png")).ToList();
            }
        }

        public ResultPage GetResultPagesForImage(ZedDocData document, string mimeType)
        {
            return Page(document.PatientId, document.Id, 1, mimeType);
        }

        public ResultPageData GetEdocResultData(int patientId, int documentId, int sequence)
        {
            var blob = blobProvider.GetResultBlob(patientId, documentId, sequence);
            if (blob == null)
            {
                logger.LogWarning("Document {DocumentID} has no blob {Sequence}", documentId, sequence);
                return null;
            }
            string type = blob.FileType.MediaType;
            // The media type picks the conversion; PageType then reports HTML for the two
            // converted types.
            string data = type == RtfType ? ConvertRTFToHTML(blob.File) : type == PdfType ? ConvertPDFToHTML(blob.File) : Base64(blob.File);
            return new ResultPageData { MimeType = PageType(type), Data = data };
        }

        public ResultPageData GetResultPageDataForTiff(int patientId, int documentId, int page)
        {
            using (var tiff = OpenTiff(patientId, documentId))
            {
                // Page 1 is directory 0; a page past the last directory makes SetDirectory fail,
                // so out-of-range pages give null.
                if (tiff == null || page < 1 || !tiff.SetDirectory((short)(page - 1)))
                {
                    return null;
                }
                int width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                // One int per pixel: a 100 by 50 page needs 5000 ints, which Marshal.Copy writes
                // as 20000 bytes, four per pixel to match Rgba8888.
                var raster = new int[width * height];
                // TOPLEFT puts the first row at the top, the row order the bitmap's pixel memory
                // uses.
                tiff.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT);
                // LibTiff's ABGR words are R, G, B, A bytes in memory.
                using (var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
                {
                    Marshal.Copy(raster, 0, bitmap.GetPixels(), raster.Length);
                    return Png(bitmap);
                }
            }
        }

        public ResultPageData GetResultPageDataForJpeg(int patientId, int documentId)
        {
            var file = ImageFile(patientId, documentId);
            // JPEG bytes are sent as stored, without decoding.
            return file == null ? null : new ResultPageData { MimeType = "image/jpeg", Data = Base64(file) };
        }

        public ResultPageData GetResultPageDataForBmp(int patientId, int documentId)
        {
            var file = ImageFile(patientId, documentId);
            if (file == null)
            {
                return null;
            }
            // SkiaSharp decodes the BMP into a bitmap so it can be sent as PNG.
            using (var bitmap = SKBitmap.Decode(file))
            {
                return Png(bitmap);
            }
        }

        private Stream ImageFile(int patientId, int documentId)
        {
            return blobProvider.GetBlobFile(patientId, documentId, BlobFile.BlobFileType.CROPPEDJPG);
        }

        private Tiff OpenTiff(int patientId, int documentId)
        {
            var file = ImageFile(patientId, documentId);
            // Reads the TIFF directly from the blob stream through LibTiff's default stream
            // wrapper.
            return file == null ? null : Tiff.ClientOpen("blob", "r", file, new TiffStream());
        }

        private static ResultPage Page(int patientId, int documentId, int pageNo, string mimeType)
        {
            return new ResultPage { PatientID = patientId, DocumentID = documentId, PageNo = pageNo, MimeType = mimeType };
        }

        /// <summary>
        /// What a blob of this type is shown as: RTF and PDF as HTML, anything else as it is.
        /// </summary>
        private static string PageType(string fileType)
        {
            return fileType == RtfType || fileType == PdfType ? "text/html" : fileType;
        }

        private static ResultPageData Png(SKBitmap bitmap)
        {
            using (var png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
            {
                return new ResultPageData { MimeType = "image/png", Data = Convert.ToBase64String(png.ToArray()) };
            }
        }

        private static string Base64(string html)
        {
            // The HTML is encoded as UTF-8 before base64, so the client must decode it as UTF-8.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(html));
        }

        private static string Base64(Stream file)
        {
            using (var data = new MemoryStream())
            {
                // Copies from the stream's current position to its end.
                file.CopyTo(data);
                return Convert.ToBase64String(data.ToArray());
            }
        }
    }
}
