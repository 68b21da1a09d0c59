/*
 * Unit tests that drive ResultDetailsProvider through mocked IResultDocumentQuery and
 * IResultDataConvertor and check which convertor path it takes. For Results blobs, the provider
 * must look up the image file type exactly once. It then routes TIF or TIFF to the TIFF page
 * method and JPG to the JPEG method, and returns null for a null or unknown type. For EDoc blobs
 * it skips the file-type lookup and calls the EDoc method instead. GetResultContents is tested for
 * the empty case and for gathering pages across several TIFF documents. xUnit builds a new class
 * instance per test, so every test starts from fresh mocks.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Moq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.DataObjects.BlobFile;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
    /// <summary>
    /// Each test arranges the mocks, builds a provider over them, makes one call, then verifies
    /// call counts on the mocks and checks the returned data.
    /// </summary>
    public class ResultDetailsTests
    {
        /// <summary>
        /// These mocks are loose, so any call without a matching Setup returns null for reference
        /// types; several tests depend on that default.
        /// </summary>
        private readonly Mock<IResultDocumentQuery> mockResultDocQuery;
        private readonly Mock<IResultDataConvertor> mockResultDataConvertor;
        private readonly Mock<ILogger<ResultDetailsProvider>> mockLogger;

        /// <summary>
        /// CResultID is the key passed to GetImageDocData, CImageDocId is an image document id, and
        /// CDocID is the EDoc id.
        /// </summary>
        private const int CResultID = 5101;
        private const int CPatientID = 1001;
        private const int CDocID = 10;
        private const int CImageDocId = 11213;
        private const string CPDFErrorMsg = "<html><body>PDF documents are not supported.</body></html>";

        /// <summary>
        /// The constructor only creates the mocks; each test adds its own Setup calls before
        /// constructing the provider.
        /// </summary>
        public ResultDetailsTests()
        {
            mockResultDocQuery = new Mock<IResultDocumentQuery>();
            mockResultDataConvertor = new Mock<IResultDataConvertor>();
            mockLogger = new Mock<ILogger<ResultDetailsProvider>>();
        }

        /// <summary>
        /// TIF is one of the two spellings that must reach the TIFF converter.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataTif()
        {
            var expected = new ResultPageData { MimeType = "image/png", Data = "TEST DATA" };

            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns("TIF");
            // The Setup matches only patient 1001, document 11213 and page 1. If the provider
            // forwarded different arguments, the mock would return null and the MimeType assert
            // would throw instead of failing cleanly.
            mockResultDataConvertor.Setup(x => x.GetResultPageDataForTiff(CPatientID, CImageDocId, 1)).Returns(expected);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CImageDocId, 1, BlobFileType.Results);

            // Times.Once pins the file-type lookup to a single query per GetResultPageData call.
            mockResultDocQuery.Verify(x => x.GetImageDocFileType(CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(CPatientID, CImageDocId, 1), Times.Once);
            // The Never checks prove that no other conversion path ran alongside the TIFF one.
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            Assert.Equal("image/png", result.MimeType);
            Assert.Equal("TEST DATA", result.Data);
        }

        /// <summary>
        /// Same as the TIF case but with the four-letter spelling, so both names must map to the
        /// TIFF path.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataTiff()
        {
            var expected = new ResultPageData { MimeType = "image/png", Data = "TEST DATA" };

            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns("TIFF");
            mockResultDataConvertor.Setup(x => x.GetResultPageDataForTiff(CPatientID, CImageDocId, 1)).Returns(expected);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CImageDocId, 1, BlobFileType.Results);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(CPatientID, CImageDocId, 1), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            Assert.Equal("image/png", result.MimeType);
            Assert.Equal("TEST DATA", result.Data);
        }

        /// <summary>
        /// JPG routes to the JPEG converter, which takes no page number, so the page argument 1 is
        /// not forwarded.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataJpeg()
        {
            var expected = new ResultPageData { MimeType = "image/jpeg", Data = "TEST DATA" };

            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns("JPG");
            mockResultDataConvertor.Setup(x => x.GetResultPageDataForJpeg(CPatientID, CImageDocId)).Returns(expected);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CImageDocId, 1, BlobFileType.Results);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(CPatientID, CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            Assert.Equal("image/jpeg", result.MimeType);
            Assert.Equal("TEST DATA", result.Data);
        }

        /// <summary>
        /// A null file type must short-circuit before any converter is called.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataNoData()
        {
            // The lambda form of Returns is used because a bare null argument would be ambiguous
            // between Moq's value and delegate overloads.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns(() => null);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CImageDocId, 1, BlobFileType.Results);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(CPatientID, CImageDocId), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            // An unknown or missing type yields null rather than an exception.
            Assert.Null(result);
        }

        /// <summary>
        /// "ERR" stands for any extension outside the TIF/TIFF/JPG set and must be treated like
        /// null.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataNotJPGorTIF()
        {
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns("ERR");

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CImageDocId, 1, BlobFileType.Results);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(CImageDocId), Times.Once);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            Assert.Null(result);
        }

        /// <summary>
        /// In the EDoc case the blob type alone picks the path: GetImageDocFileType has no Setup
        /// here and is verified as never called.
        /// </summary>
        [Fact]
        public void TestGetResultPageDataEDoc()
        {
            var expected = new ResultPageData { MimeType = "text/*", Data = "TEST DATA" };

            mockResultDataConvertor.Setup(x => x.GetEdocResultData(CPatientID, CDocID, 1)).Returns(expected);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var result = provider.GetResultPageData(CPatientID, CDocID, 1, BlobFileType.EDoc);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForJpeg(It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            mockResultDataConvertor.Verify(x => x.GetResultPageDataForTiff(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);
            // The document id and page are passed through unchanged as 10 and 1.
            mockResultDataConvertor.Verify(x => x.GetEdocResultData(CPatientID, CDocID, 1), Times.Once);

            Assert.Equal("text/*", result.MimeType);
            Assert.Equal("TEST DATA", result.Data);
        }

        /// <summary>
        /// Both lookups are empty for the same id: the EDoc query returns null and the image query
        /// returns an empty list, and each path must turn that into a null result.
        /// </summary>
        [Fact]
        public void TestGetResultContentsEmpty()
        {
            var emptyDocs = new List<ZedDocData>();
            mockResultDocQuery.Setup(x => x.GetEDocData(CImageDocId)).Returns(() => null);
            mockResultDocQuery.Setup(x => x.GetImageDocData(CImageDocId)).Returns(emptyDocs);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);

            var brandResult = provider.GetResultContents(CImageDocId, BlobFileType.Results);
            var eDocResult = provider.GetResultContents(CImageDocId, BlobFileType.EDoc);

            Assert.Null(brandResult);
            Assert.Null(eDocResult);
        }

        /// <summary>
        /// Two TIF documents with two pages each must be flattened into one page list, with the
        /// first page's data built from the first document.
        /// </summary>
        [Fact]
        public void TestGetResultContentsMultiPageTiff()
        {
            var expectedResult = new ResultPageData { MimeType = "image/png", Data = "TEST DATA" };
            var pages1 = new List<ResultPage>
            {
                new ResultPage { DocumentID = CImageDocId, MimeType = "image/png", PatientID = CPatientID, PageNo = 1 },
                new ResultPage { DocumentID = CImageDocId, MimeType = "image/png", PatientID = CPatientID, PageNo = 2 }
            };

            var pages2 = new List<ResultPage>
            {
                new ResultPage { DocumentID = 11214, MimeType = "image/png", PatientID = CPatientID, PageNo = 1 },
                new ResultPage { DocumentID = 11214, MimeType = "image/png", PatientID = CPatientID, PageNo = 2 }
            };

            var resultDocs = new List<ZedDocData>
            {
                new ZedDocData { FileExtension = "TIF", PatientId = CPatientID, Id = CImageDocId },
                new ZedDocData { FileExtension = "TIF", PatientId = CPatientID, Id = 11214 }
            };

            // Documents are fetched by the result id 5101, not by a document id.
            mockResultDocQuery.Setup(x => x.GetImageDocData(CResultID)).Returns(resultDocs);

            // The file type is set up only for 11213, the document that the first page's data
            // comes from.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(CImageDocId)).Returns("TIF");

            mockResultDataConvertor.Setup(x => x.GetResultPagesForTiff(CPatientID, CImageDocId)).Returns(pages1);
            mockResultDataConvertor.Setup(x => x.GetResultPagesForTiff(CPatientID, 11214)).Returns(pages2);
            // Only document 11213 page 1 has page data set up, so FirstPage can come only from
            // that document's first page.
            mockResultDataConvertor.Setup(x => x.GetResultPageDataForTiff(CPatientID, CImageDocId, 1))
                .Returns(expectedResult);

            var provider = new ResultDetailsProvider(mockResultDocQuery.Object, mockResultDataConvertor.Object,
                mockLogger.Object);
            var result = provider.GetResultContents(CResultID, BlobFileType.Results);

            // The count traces as 2 pages from 11213 plus 2 from 11214, giving 4. Index 0 is 11213
            // page 1 and index 2 is 11214 page 1, so pages keep the order of resultDocs.
            Assert.Equal(4, result.Pages.Count);
            Assert.Equal(CImageDocId, result.Pages[0].DocumentID);
            Assert.Equal(11214, result.Pages[2].DocumentID);

            // FirstPage carries the converted data for the first page, not just its metadata.
            Assert.Equal("TEST DATA", result.FirstPage.Data);
        }
    }
}
