/*
 * Unit tests for ResultDataConverter, which turns stored result documents (RTF, PDF, JPEG, BMP,
 * TIFF) into base64 page data with a MIME type. Each test swaps the blob store for a Moq
 * IBlobProvider, configures only the call the method under test needs, builds a new converter, and
 * checks the returned pages or data. Together the tests pin down the public contract: text formats
 * come back as base64 UTF-8 HTML, BMP and TIFF come back as PNG, JPEG and unknown types pass
 * through unchanged, and a missing blob gives null or an empty page list.
 */
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using System.Net.Http.Headers;
using System.IO;
using Xunit;
using Moq;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace UnitTests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so every test starts from fresh,
    /// unconfigured mocks and setups made in one test do not reach another.
    /// </summary>
    public class ResultDataConverterTests
    {
        /// <summary>
        /// Stands in for blob storage; each test configures it with the exact patient ID, document
        /// ID and blob type or sequence the converter is expected to request.
        /// </summary>
        private readonly Mock<IBlobProvider> mockBlobProvider;
        /// <summary>
        /// Passed to every converter so logging calls go to a mock; no test checks what is logged.
        /// </summary>
        private readonly Mock<ILogger<ResultDataConverter>> mockLogger;

        // Consistent test values
        private const int CResultID = 5101;
        /// <summary>
        /// The patient and document IDs below are shared by the mock setups and the assertions, so
        /// an expected ID that differs from the requested one makes the setup miss.
        /// </summary>
        private const int CPatientID = 1001;
        private const int CDocID = 10;

        private const string CPDFErrorMsg = "<html><body>PDF documents are not supported.</body></html>";
        /// <summary>
        /// Shared TIFF fixture used by every TIFF test; those tests expect it to produce two pages,
        /// each a 5x5 PNG, with identical data.
        /// </summary>
        private const string base64Tiff = "SUkqAJMAAAAIAAgACAAIAIAyB4AH+N0cdwAZmOzwA1gfA2ixgwAHifxw/1Oz2aACKlUoAD8rmPFACMoI8WU/2enkkAGMwVWADQh4QdVwrwAFgBBHS9GmAHIkzqAGAxFwAC4kTYAAcAYIC3/O3M8WKAHGkUUAGuuWIAICDHcBAOgDAAAMdwEA6AMAAKCGAQCPsQAAFQD+AAQAAQAAAAIAAAAAAQQAAQAAAAUAAAABAQQAAQAAAAUAAAACAQMABAAAAAgAAAADAQMAAQAAAAUAAAAGAQMAAQAAAAIAAAARAQQAAQAAABAAAAAVAQMAAQAAAAQAAAAWAQQAAQAAAAUAAAAXAQQAAQAAAGsAAAAaAQUAAQAAAHsAAAAbAQUAAQAAAIMAAAAcAQMAAQAAAAEAAAAoAQMAAQAAAAIAAAA9AQMAAQAAAAIAAABSAQMAAQAAAAIAAAABAwUAAQAAAIsAAAADAwEAAQAAAAAAAAAQUQEAAQAAAAEAAAARUQQAAQAAAMQOAAASUQQAAQAAAMQOAAAgAgAACAAIAAgACACAMgeAB/jdHHcAGZjs8ANYHwNosYMAB4n8cP9Ts9mgAipVKAA/K5jxQAjKCPFlP9np5JABjMFVgA0IeEHVcK8ABYAQR0vRpgByJM6gBgMRcAAuJE2AAHAGCAt/ztzPFigBxpFFABrrliACAgx3AQDoAwAADHcBAOgDAACghgEAj7EAABUA/gAEAAEAAAACAAAAAAEEAAEAAAAFAAAAAQEEAAEAAAAFAAAAAgEDAAQAAACVAQAAAwEDAAEAAAAFAAAABgEDAAEAAAACAAAAEQEEAAEAAACdAQAAFQEDAAEAAAAEAAAAFgEEAAEAAAAFAAAAFwEEAAEAAABrAAAAGgEFAAEAAAAIAgAAGwEFAAEAAAAQAgAAHAEDAAEAAAABAAAAKAEDAAEAAAACAAAAPQEDAAEAAAACAAAAUgEDAAEAAAACAAAAAQMFAAEAAAAYAgAAAwMBAAEAAAAAAAAAEFEBAAEAAAABAAAAEVEEAAEAAADEDgAAElEEAAEAAADEDgAAAAAAAA==";

        public ResultDataConverterTests()
        {
            // Both mocks use Moq's default loose behaviour, so any call without a matching setup
            // returns the default value (null for reference types) instead of throwing.
            mockBlobProvider = new Mock<IBlobProvider>();
            mockLogger = new Mock<ILogger<ResultDataConverter>>();
        }

        /// <summary>
        /// Two summaries for the same patient and document, one RTF and one PDF, with sequences 1
        /// and 5; TestCreateEdocPages2Entries expects these sequences to become the page numbers.
        /// </summary>
        List<BlobSummary> GenerateBlobSummaries()
        {
            List<BlobSummary> result = new List<BlobSummary>{
                new BlobSummary() { DocumentID = CDocID, PatientID = CPatientID, DocumentSequence = 1, FileType = "application/rtf" },
                new BlobSummary() { DocumentID = CDocID, PatientID = CPatientID, DocumentSequence = 5, FileType = "application/pdf" }
            };

            // Returns a new list on each call, so a test may change it without affecting other
            // tests.
            return result;
        }

        /// <summary>
        /// Two document records for the same patient; TestGetResultPagesForBmp relies on the second
        /// ID, 11, being CDocID + 1.
        /// </summary>
        List<ZedDocData> GenerateI2Data()
        {
            var result = new List<ZedDocData>();
            result.Add(new ZedDocData() { Id = CDocID, PatientId = CPatientID });
            result.Add(new ZedDocData() { Id = 11, PatientId = CPatientID });
            return result;
        }

        // Tests for RTF processing.
        [Fact]
        public void TestConvertRTFtoHTML()
        {
            // ConvertRTFToHTML reads the RTF from a stream and returns the HTML as a base64
            // string, not as plain markup.
            var converter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);

            var resultHTML = converter.ConvertRTFToHTML(new MemoryStream(Convert.FromBase64String("e1xydGYxXGFuc2lcYW5zaWNwZzEyNTJcZGVmZjBcbm91aWNvbXBhdFxkZWZsYW5nMzA4MXtcZm9udHRibHtcZjBcZm5pbFxmY2hhcnNldDAgQ2FsaWJyaTt9fQp7XCpcZ2VuZXJhdG9yIFJpY2hlZDIwIDEwLjAuMTcxMzR9XHZpZXdraW5kNFx1YzEgClxwYXJkXHNhMjAwXHNsMjc2XHNsbXVsdDFcZjBcZnMyMlxsYW5nOSBUaGlzIGlzIFJURiBUZXh0XHBhcgp9")));
            // The result is decoded twice, from base64 and then from UTF-8 bytes, before the text
            // is searched; only the presence of the text is checked, not the surrounding markup.
            Assert.Contains("This is RTF Text", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(resultHTML)));
        }

        //// Tests for PDF processing.
        [Fact]
        public void TestConvertPDFtoHTML()
        {
            // Same pattern as the RTF test: the PDF bytes go in as a stream and the HTML comes
            // back base64-encoded.
            var converter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);

            var resultHTML = converter.ConvertPDFToHTML(new MemoryStream(Convert.FromBase64String("JVBERi0xLjEKJcKlwrHDqwoKMSAwIG9iagogIDw8IC9UeXBlIC9DYXRhbG9nCiAgICAgL1BhZ2VzIDIgMCBSCiAgPj4KZW5kb2JqCgoyIDAgb2JqCiAgPDwgL1R5cGUgL1BhZ2VzCiAgICAgL0tpZHMgWzMgMCBSXQogICAgIC9Db3VudCAxCiAgICAgL01lZGlhQm94IFswIDAgMzAwIDE0NF0KICA+PgplbmRvYmoKCjMgMCBvYmoKICA8PCAgL1R5cGUgL1BhZ2UKICAgICAgL1BhcmVudCAyIDAgUgogICAgICAvUmVzb3VyY2VzCiAgICAgICA8PCAvRm9udAogICAgICAgICAgIDw8IC9GMQogICAgICAgICAgICAgICA8PCAvVHlwZSAvRm9udAogICAgICAgICAgICAgICAgICAvU3VidHlwZSAvVHlwZTEKICAgICAgICAgICAgICAgICAgL0Jhc2VGb250IC9UaW1lcy1Sb21hbgogICAgICAgICAgICAgICA+PgogICAgICAgICAgID4+CiAgICAgICA+PgogICAgICAvQ29udGVudHMgNCAwIFIKICA+PgplbmRvYmoKCjQgMCBvYmoKICA8PCAvTGVuZ3RoIDU1ID4+CnN0cmVhbQogIEJUCiAgICAvRjEgMTggVGYKICAgIDAgMCBUZAogICAgKEhlbGxvIFdvcmxkKSBUagogIEVUCmVuZHN0cmVhbQplbmRvYmoKCnhyZWYKMCA1CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxOCAwMDAwMCBuIAowMDAwMDAwMDc3IDAwMDAwIG4gCjAwMDAwMDAxNzggMDAwMDAgbiAKMDAwMDAwMDQ1NyAwMDAwMCBuIAp0cmFpbGVyCiAgPDwgIC9Sb290IDEgMCBSCiAgICAgIC9TaXplIDUKICA+PgpzdGFydHhyZWYKNTY1CiUlRU9GCg==")));
            // The assertion only requires the PDF's text to appear somewhere in the decoded HTML,
            // so layout and styling changes do not break it.
            Assert.Contains("Hello World", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(resultHTML)));
        }

        //// ECLIPSE Data Conversion Edoc page data.
        //// Not even in DB for edoc table.
        [Fact]
        public void TestCreateEdocPagesNoData()
        {
            // The document record carries the patient and document IDs that CreateEDocPages passes
            // to GetBlobSummaries.
            var edocData = new ZedDocData() { Id = CDocID, PatientId = CPatientID };
            // The mock returns an empty summary list for the whole-file (ENTIRE) request, which is
            // the case of a document with no stored blobs.
            mockBlobProvider.Setup(x => x.GetBlobSummaries(CPatientID, CDocID, BlobFile.BlobFileType.ENTIRE)).Returns(new List<BlobSummary>());

            var resultPages = new List<ResultPage>();
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // CreateEDocPages adds pages to the caller's list instead of returning a new one, so
            // an empty input list must stay empty when there are no summaries.
            dataConverter.CreateEDocPages(edocData, resultPages);

            Assert.Empty(resultPages);
        }

        //// Create Edoc pages for blobs -- RTF Handling
        [Fact]
        public void TestCreateEdocPages2Entries()
        {
            var edocData = new ZedDocData() { Id = CDocID, PatientId = CPatientID };
            // The RTF and PDF summaries from GenerateBlobSummaries are returned for the ENTIRE
            // request, so one page is expected per summary.
            mockBlobProvider.Setup(x => x.GetBlobSummaries(CPatientID, CDocID, BlobFile.BlobFileType.ENTIRE)).Returns(GenerateBlobSummaries());

            var resultPages = new List<ResultPage>();
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // Only summaries are mocked here; no blob content is set up, so the test checks page
            // metadata only.
            dataConverter.CreateEDocPages(edocData, resultPages);

            // One page per summary, in the order the summaries were returned.
            Assert.Equal(2, resultPages.Count);
            // Page numbers are taken from each summary's DocumentSequence (1 and 5), not numbered
            // 1 and 2, so gaps in the sequence show up as gaps in the page numbers.
            Assert.Equal(1, resultPages[0].PageNo);
            Assert.Equal(5, resultPages[1].PageNo);
            // Both the RTF and the PDF entry get the MIME type text/html, since both formats are
            // delivered as converted HTML.
            Assert.Equal("text/html", resultPages[0].MimeType);
            Assert.Equal("text/html", resultPages[1].MimeType);
        }

        //// ECLIPSE Data Conversion.
        //// Jpeg File Not found in DB.
        [Fact]
        public void TestGetResultPageDataForJpegNoData()
        {
            // Returns null from a factory lambda, which stands for a file that is not in the
            // database.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.ENTIRE)).Returns(()=>null);

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // Covers the missing-file case: the converter must return null rather than throw.
            var result = dataConverter.GetResultPageDataForJpeg(CPatientID, CDocID);

            // Callers have to handle a null result instead of an object with empty data.
            Assert.Null(result);
        }

        //// ECLIPSE Data Conversion.
        //// Jpeg File
        [Fact]
        public void TestGetResultPageDataForJpeg()
        {
            // The JPEG is served from the CROPPEDJPG blob type, the same type the BMP and TIFF
            // tests use.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(new MemoryStream(Convert.FromBase64String("/9j/4AAQSkZJRgABAQEAYABgAAD/2wBDAAIBAQIBAQICAgICAgICAwUDAwMDAwYEBAMFBwYHBwcGBwcICQsJCAgKCAcHCg0KCgsMDAwMBwkODw0MDgsMDAz/2wBDAQICAgMDAwYDAwYMCAcIDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAz/wAARCAAFAAUDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDndJ/aA8J/GL9lX4N/E/xR8PxI3xF0S7uodL03VVgTQ3s9RudNmgjlnguHktWez8yCN/3tvFIIGmuEiiZSiivx+ebZrl9SeCy7HYmjRhKSjCnia8IRXM9IwhUUYrySSP7l4B+j54e8VcP4biHP8shWxeIi5VJ81SLnLma5moTjHmdryla8pXlJuTbf/9k=")));
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            var result = dataConverter.GetResultPageDataForJpeg(CPatientID, CDocID);

            // Expected data equals the input base64 exactly, so JPEG bytes are only re-encoded as
            // base64 and never re-compressed.
            Assert.Equal("/9j/4AAQSkZJRgABAQEAYABgAAD/2wBDAAIBAQIBAQICAgICAgICAwUDAwMDAwYEBAMFBwYHBwcGBwcICQsJCAgKCAcHCg0KCgsMDAwMBwkODw0MDgsMDAz/2wBDAQICAgMDAwYDAwYMCAcIDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAz/wAARCAAFAAUDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDndJ/aA8J/GL9lX4N/E/xR8PxI3xF0S7uodL03VVgTQ3s9RudNmgjlnguHktWez8yCN/3tvFIIGmuEiiZSiivx+ebZrl9SeCy7HYmjRhKSjCnia8IRXM9IwhUUYrySSP7l4B+j54e8VcP4biHP8shWxeIi5VJ81SLnLma5moTjHmdryla8pXlJuTbf/9k=", result.Data);
            // The JPEG keeps its own MIME type, unlike BMP and TIFF, which are converted.
            Assert.Equal("image/jpeg", result.MimeType);
        }

        //// ECLIPSE Data Conversion.
        //// Bmp File
        [Fact]
        public void TestGetResultPageDataForBmp()
        {
            // BMP input is also requested with the CROPPEDJPG blob type.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(new MemoryStream(Convert.FromBase64String("Qk1eBAAAAAAAADYEAAAoAAAABQAAAAUAAAABAAgAAAAAACgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgAAAgAAAAICAAIAAAACAAIAAgIAAAMDAwADA3MAA8MqmAAAgQAAAIGAAACCAAAAgoAAAIMAAACDgAABAAAAAQCAAAEBAAABAYAAAQIAAAECgAABAwAAAQOAAAGAAAABgIAAAYEAAAGBgAABggAAAYKAAAGDAAABg4AAAgAAAAIAgAACAQAAAgGAAAICAAACAoAAAgMAAAIDgAACgAAAAoCAAAKBAAACgYAAAoIAAAKCgAACgwAAAoOAAAMAAAADAIAAAwEAAAMBgAADAgAAAwKAAAMDAAADA4AAA4AAAAOAgAADgQAAA4GAAAOCAAADgoAAA4MAAAODgAEAAAABAACAAQABAAEAAYABAAIAAQACgAEAAwABAAOAAQCAAAEAgIABAIEAAQCBgAEAggABAIKAAQCDAAEAg4ABAQAAAQEAgAEBAQABAQGAAQECAAEBAoABAQMAAQEDgAEBgAABAYCAAQGBAAEBgYABAYIAAQGCgAEBgwABAYOAAQIAAAECAIABAgEAAQIBgAECAgABAgKAAQIDAAECA4ABAoAAAQKAgAECgQABAoGAAQKCAAECgoABAoMAAQKDgAEDAAABAwCAAQMBAAEDAYABAwIAAQMCgAEDAwABAwOAAQOAAAEDgIABA4EAAQOBgAEDggABA4KAAQODAAEDg4ACAAAAAgAAgAIAAQACAAGAAgACAAIAAoACAAMAAgADgAIAgAACAICAAgCBAAIAgYACAIIAAgCCgAIAgwACAIOAAgEAAAIBAIACAQEAAgEBgAIBAgACAQKAAgEDAAIBA4ACAYAAAgGAgAIBgQACAYGAAgGCAAIBgoACAYMAAgGDgAICAAACAgCAAgIBAAICAYACAgIAAgICgAICAwACAgOAAgKAAAICgIACAoEAAgKBgAICggACAoKAAgKDAAICg4ACAwAAAgMAgAIDAQACAwGAAgMCAAIDAoACAwMAAgMDgAIDgAACA4CAAgOBAAIDgYACA4IAAgOCgAIDgwACA4OAAwAAAAMAAIADAAEAAwABgAMAAgADAAKAAwADAAMAA4ADAIAAAwCAgAMAgQADAIGAAwCCAAMAgoADAIMAAwCDgAMBAAADAQCAAwEBAAMBAYADAQIAAwECgAMBAwADAQOAAwGAAAMBgIADAYEAAwGBgAMBggADAYKAAwGDAAMBg4ADAgAAAwIAgAMCAQADAgGAAwICAAMCAoADAgMAAwIDgAMCgAADAoCAAwKBAAMCgYADAoIAAwKCgAMCgwADAoOAAwMAAAMDAIADAwEAAwMBgAMDAgADAwKAA8Pv/AKSgoACAgIAAAAD/AAD/AAAA//8A/wAAAP8A/wD//wAA////AP+kAK9PAAAA//ek768AAAD/r0///wAAAP/vr6QAAAAA////90kAAAA=")));
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            var result = dataConverter.GetResultPageDataForBmp(CPatientID, CDocID);

            // The returned base64 is decoded with SkiaSharp and must be a 5x5 image, which checks
            // that the conversion gives a readable image of the same size, not just some bytes.
            Assert.Equal(new SkiaSharp.SKSizeI(5, 5), SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(result.Data)).Info.Size);
            // BMP is re-encoded and delivered as PNG.
            Assert.Equal("image/png", result.MimeType);
        }

        //// ECLIPSE Data Conversion.
        //// TIFF File
        [Fact]
        public void TestGetResultDataForTiff()
        {
            // The TIFF fixture is served for the main patient and document IDs.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(new MemoryStream(Convert.FromBase64String(base64Tiff)));
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // The third argument selects the page; page 1 is requested here.
            var result = dataConverter.GetResultPageDataForTiff(CPatientID, CDocID, 1);
            // A second setup for other IDs (1006, 7) returns a new stream over the same bytes,
            // because the first stream may already have been read to its end.
            mockBlobProvider.Setup(x => x.GetBlobFile(1006, 7, BlobFile.BlobFileType.CROPPEDJPG)).Returns(new MemoryStream(Convert.FromBase64String(base64Tiff)));
            // Page 2 is requested through the second setup, so page selection is tested apart from
            // the first call.
            var result1 = dataConverter.GetResultPageDataForTiff(1006, 7, 2);
            // The fixture's two pages are expected to give byte-identical PNG output, so this
            // checks that page 2 decodes, not that it differs from page 1.
            Assert.Equal(result.Data, result1.Data);
            // Only page 1 is decoded to check its 5x5 size; page 2 is covered by the equality
            // above.
            Assert.Equal(new SkiaSharp.SKSizeI(5, 5), SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(result.Data)).Info.Size);
            Assert.Equal("image/png", result.MimeType);
            Assert.Equal("image/png", result1.MimeType);
        }

        //// ECLIPSE Data Conversion.
        //// TIFF File No Blob.
        [Fact]
        public void TestGetResultDataForTiffNoData()
        {
            // A null blob for the requested IDs stands for a TIFF that is not stored.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(() =>null);
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // Even with a page number given, a missing file must give null rather than an
            // exception.
            var result = dataConverter.GetResultPageDataForTiff(CPatientID, CDocID, 1);
            Assert.Null(result);
        }

        //// Create Edoc pages for blobs -- TIFF Handling
        [Fact]
        public void TestGetResultPagesForTiff()
        {
            // Same fixture and IDs as the single-page test; this time all pages are collected.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(new MemoryStream(Convert.FromBase64String(base64Tiff)));

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // GetResultPagesForTiff returns a new list, unlike CreateEDocPages, which fills one
            // passed in.
            var resultPages = dataConverter.GetResultPagesForTiff(CPatientID, CDocID);

            // Two pages are expected from the shared fixture, each described by its own
            // ResultPage.
            Assert.Equal(2, resultPages.Count);
            Assert.Equal("image/png", resultPages[0].MimeType);
            Assert.Equal(CPatientID, resultPages[0].PatientID);
            Assert.Equal(CDocID, resultPages[0].DocumentID);
            // Pages are numbered from 1 in the order they appear in the TIFF.
            Assert.Equal(1, resultPages[0].PageNo);

            Assert.Equal("image/png", resultPages[1].MimeType);
            Assert.Equal(CPatientID, resultPages[1].PatientID);
            Assert.Equal(CDocID, resultPages[1].DocumentID);
            Assert.Equal(2, resultPages[1].PageNo);
        }

        //// Create Edoc pages for blobs -- TIFF Handling
        [Fact]
        public void TestGetResultPagesForTiffNoData()
        {
            // Missing TIFF blob for the page-listing path.
            mockBlobProvider.Setup(x => x.GetBlobFile(CPatientID, CDocID, BlobFile.BlobFileType.CROPPEDJPG)).Returns(()=>null);

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            var resultPages = dataConverter.GetResultPagesForTiff(CPatientID, CDocID);

            // The page-listing path returns an empty list, not null, when the file is missing,
            // unlike GetResultPageDataForTiff, which returns null.
            Assert.Empty(resultPages);
        }

        //// ECLIPSE Data Conversion hub.
        //// Jpeg pages
        [Fact]
        public void TestGetResultPagesForJpeg()
        {
            // No blob setup is made; the test checks only the metadata built from the document
            // record and the MIME type passed in.
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // First record from GenerateI2Data, which has ID CDocID.
            var resultPages = dataConverter.GetResultPagesForImage(GenerateI2Data().First(), "image/jpeg");

            // The MIME type passed in is kept as given on the page, even though JPEG data is later
            // served as JPEG.
            Assert.Equal("image/jpeg", resultPages.MimeType);
            Assert.Equal(CPatientID, resultPages.PatientID);
            Assert.Equal(CDocID, resultPages.DocumentID);
            // An image document is treated as a single page, numbered 1.
            Assert.Equal(1, resultPages.PageNo);
        }

        //// ECLIPSE Data Conversion hub.
        //// Bmp pages
        [Fact]
        public void TestGetResultPagesForBmp()
        {
            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // Second record from GenerateI2Data, which has ID 11.
            var resultPages = dataConverter.GetResultPagesForImage(GenerateI2Data()[1], "image/bmp");

            // The page keeps image/bmp here, although GetResultPageDataForBmp later serves the
            // data as image/png.
            Assert.Equal("image/bmp", resultPages.MimeType);
            Assert.Equal(CPatientID, resultPages.PatientID);
            // CDocID + 1 equals 11, which shows the document ID comes from the record, not from a
            // constant.
            Assert.Equal(CDocID+1, resultPages.DocumentID);
            Assert.Equal(1, resultPages.PageNo);
        }

        //// Return data for Blob (RTF)
        [Fact]
        public void TestGetGetEdocResultDataRTF()
        {
            // GetResultBlob is keyed by patient, document and sequence (1 here); the BlobFile
            // carries both the stream and its declared MIME type, which selects the conversion.
            mockBlobProvider.Setup(x => x.GetResultBlob(CPatientID, CDocID, 1)).Returns(new BlobFile()
            {
                File = new MemoryStream(Convert.FromBase64String("e1xydGYxXGFuc2lcYW5zaWNwZzEyNTJcZGVmZjBcbm91aWNvbXBhdFxkZWZsYW5nMzA4MXtcZm9udHRibHtcZjBcZm5pbFxmY2hhcnNldDAgQ2FsaWJyaTt9fQp7XCpcZ2VuZXJhdG9yIFJpY2hlZDIwIDEwLjAuMTcxMzR9XHZpZXdraW5kNFx1YzEgClxwYXJkXHNhMjAwXHNsMjc2XHNsbXVsdDFcZjBcZnMyMlxsYW5nOSBUaGlzIGlzIFJURiBUZXh0XHBhcgp9")),
                FileType = new MediaTypeHeaderValue("application/rtf")
            });

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            // GetEdocResultData reads the blob and chooses how to convert it from FileType.
            var resultData = dataConverter.GetEdocResultData(CPatientID, CDocID, 1);

            // An application/rtf blob is returned as text/html.
            Assert.Equal("text/html", resultData.MimeType);
            // The same double decoding as in the direct RTF test, showing that this path gives the
            // same base64 HTML.
            Assert.Contains("This is RTF Text", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(resultData.Data)));
        }

        //// Return data for Blob (PDF)
        [Fact]
        public void TestGetGetEdocResultDataPDF()
        {
            // Same setup with an application/pdf MIME type and the same PDF bytes as the direct
            // conversion test.
            mockBlobProvider.Setup(x => x.GetResultBlob(CPatientID, CDocID, 1)).Returns(new BlobFile()
            {
                File = new MemoryStream(Convert.FromBase64String("JVBERi0xLjEKJcKlwrHDqwoKMSAwIG9iagogIDw8IC9UeXBlIC9DYXRhbG9nCiAgICAgL1BhZ2VzIDIgMCBSCiAgPj4KZW5kb2JqCgoyIDAgb2JqCiAgPDwgL1R5cGUgL1BhZ2VzCiAgICAgL0tpZHMgWzMgMCBSXQogICAgIC9Db3VudCAxCiAgICAgL01lZGlhQm94IFswIDAgMzAwIDE0NF0KICA+PgplbmRvYmoKCjMgMCBvYmoKICA8PCAgL1R5cGUgL1BhZ2UKICAgICAgL1BhcmVudCAyIDAgUgogICAgICAvUmVzb3VyY2VzCiAgICAgICA8PCAvRm9udAogICAgICAgICAgIDw8IC9GMQogICAgICAgICAgICAgICA8PCAvVHlwZSAvRm9udAogICAgICAgICAgICAgICAgICAvU3VidHlwZSAvVHlwZTEKICAgICAgICAgICAgICAgICAgL0Jhc2VGb250IC9UaW1lcy1Sb21hbgogICAgICAgICAgICAgICA+PgogICAgICAgICAgID4+CiAgICAgICA+PgogICAgICAvQ29udGVudHMgNCAwIFIKICA+PgplbmRvYmoKCjQgMCBvYmoKICA8PCAvTGVuZ3RoIDU1ID4+CnN0cmVhbQogIEJUCiAgICAvRjEgMTggVGYKICAgIDAgMCBUZAogICAgKEhlbGxvIFdvcmxkKSBUagogIEVUCmVuZHN0cmVhbQplbmRvYmoKCnhyZWYKMCA1CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxOCAwMDAwMCBuIAowMDAwMDAwMDc3IDAwMDAwIG4gCjAwMDAwMDAxNzggMDAwMDAgbiAKMDAwMDAwMDQ1NyAwMDAwMCBuIAp0cmFpbGVyCiAgPDwgIC9Sb290IDEgMCBSCiAgICAgIC9TaXplIDUKICA+PgpzdGFydHhyZWYKNTY1CiUlRU9GCg==")),
                FileType = new MediaTypeHeaderValue("application/pdf")
            });

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            var resultData = dataConverter.GetEdocResultData(CPatientID, CDocID, 1);

            // An application/pdf blob is also returned as text/html after conversion.
            Assert.Equal("text/html", resultData.MimeType);
            Assert.Contains("Hello World", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(resultData.Data)));
        }

        // Its of another type, e.g. an image.
        [Fact]
        public void TestGetGetEdocResultDataOther()
        {
            // A MIME type with no conversion branch (image/png) over a short byte payload checks
            // the fallback path.
            mockBlobProvider.Setup(x => x.GetResultBlob(CPatientID, CDocID, 1)).Returns(new BlobFile()
            {
                File = new MemoryStream(Convert.FromBase64String("77u/PCFET0NUWVBFIGh0bWw=")),
                FileType = new MediaTypeHeaderValue("image/png")
            });

            var dataConverter = new ResultDataConverter(mockBlobProvider.Object, mockLogger.Object);
            var resultData = dataConverter.GetEdocResultData(CPatientID, CDocID, 1);

            // For types that are not converted, the declared MIME type is passed through as it is.
            Assert.Equal("image/png", resultData.MimeType);
            // The data is the input base64 unchanged, so the bytes are only re-encoded and never
            // parsed or altered.
            Assert.Equal("77u/PCFET0NUWVBFIGh0bWw=", resultData.Data);
        }

    }
}
