/*
 * Unit tests for BlobProvider, built over a mocked HL7 factory, document query, file system, blob
 * configuration and logger. The constructor sets up shared behaviour: the factory turns TestString
 * into a fixed message of four OBX segments, the file system returns TestString for the patient
 * 123 folder, and the configuration reports blobPath as the root. Pathology tests set the image
 * file type and check that only the document query is consulted. Result tests feed the blob,
 * zipped or plain, through the HL7 factory and check the summaries or the single blob built from
 * its segments.
 */
using System;
using System.IO;
using Hl7.Fhir.Model;
using Microsoft.Extensions.Logging;
using Moq;
using RenmeraAPI;
using RenmeraAPI.Configuration;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;
using Xunit;

namespace UnitTests
{
    /// <summary>
    /// xUnit creates a new instance of this class for each test, so every test gets fresh mocks
    /// with the constructor's setups, and a Setup made inside one test does not carry over to
    /// another.
    /// </summary>
    public class BlobFileTests
    {
        private readonly Mock<IResultDocumentQuery> mockResultDocQuery;
        private readonly Mock<IHL7Factory>          mockHl7Factory;
        private readonly Mock<IFileSystem>          mockFilesystem;
        private readonly Mock<IBlobFileConfiguration>          mockBlobConfig;
        private readonly Mock<ILogger<BlobProvider>> mockLogger;
        /// <summary>
        /// PatientID 123 is the value the expected folder in path ends with, and DocumentID 456
        /// appears in the zip entry name and in every query setup.
        /// </summary>
        private const int PatientID = 123;
        private const int DocumentID = 456;
        /// <summary>
        /// TestString is both the raw text handed to the HL7 factory and the content the file mocks
        /// return, so the factory setup only matches when the provider parses exactly what it read.
        /// </summary>
        private const string TestString = "Test Message";
        /// <summary>
        /// Expected blob folder for PatientID 123 under blobPath. The ReadFile and
        /// ReadFileFromBlobZip setups match only this exact string, so any change in how the
        /// provider builds the folder makes those setups stop matching.
        /// </summary>
        const string path = @"C:\RenmeraData\blobs\0000000000-0000000999\0000000123";
        const string blobPath = @"C:\RenmeraData\blobs";
        /// <summary>
        /// Builds the message the factory returns: four OBX segments with set IDs 1, 5, 7 and 11
        /// and value types ED, FT, ED and AH. Each has an identifier, an empty fourth field and
        /// data in the fifth. Set ID 1 is the PDF-coded ED entry and set ID 5 is the FT text entry,
        /// which are the two entries the Result tests check by DocumentSequence and file type.
        /// </summary>
        private HL7.Dotnetcore.Message CreateMockMessage()
        {
            var mockMessage = new HL7.Dotnetcore.Message();
            var mockEncode = new HL7.Dotnetcore.HL7Encoding();
            var mockSegment = new HL7.Dotnetcore.Segment("OBX", mockEncode);
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("1", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("ED", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("PDF^^AUSPDI", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("", mockEncode));
            // The observation value is split by carets into components, with Base64 named as the
            // encoding just ahead of the payload.
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("^TX^^Base64^VGVzdCBNZXNzYWdl", mockEncode));
            mockMessage.AddNewSegment(mockSegment);
            mockSegment = new HL7.Dotnetcore.Segment("OBX", mockEncode);
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("5", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("FT", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("REPORT^^AUSPDI", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("", mockEncode));
            // The FT entry carries TestString as plain text, and GetResultBlob with sequence 5 is
            // expected to return it.
            mockSegment.AddNewField(new HL7.Dotnetcore.Field(TestString, mockEncode));
            mockMessage.AddNewSegment(mockSegment);
            mockSegment = new HL7.Dotnetcore.Segment("OBX", mockEncode);
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("7", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("ED", mockEncode));
            // Set ID 7 reuses the ED type but with identifier 1231 instead of the PDF code. The
            // summary tests expect three summaries from these four segments and check only the
            // first two.
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("1231^^AUSPDI", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("^TX^^Base64^VGVzdCBNZXNzYWdl", mockEncode));
            mockMessage.AddNewSegment(mockSegment);
            mockSegment = new HL7.Dotnetcore.Segment("OBX", mockEncode);
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("11", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("AH", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("1231^^AUSPDI", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field("", mockEncode));
            mockSegment.AddNewField(new HL7.Dotnetcore.Field(TestString, mockEncode));
            mockMessage.AddNewSegment(mockSegment);

            return mockMessage;
        }

        public BlobFileTests()
        {
            mockResultDocQuery = new Mock<IResultDocumentQuery>();
            mockHl7Factory     = new Mock<IHL7Factory>();
            mockFilesystem     = new Mock<IFileSystem>();
            mockBlobConfig     = new Mock<IBlobFileConfiguration>();
            mockLogger         = new Mock<ILogger<BlobProvider>>();


            // The setup matches only the exact TestString argument, so text read from any other
            // source misses it. The Result tests verify that this call happens exactly once.
            mockHl7Factory.Setup(x => x.CreateHL7Message(TestString)).Returns(CreateMockMessage());

            // Moq hands back the same MemoryStream instance on every matching call, and each test
            // gets its own stream through the constructor.
            mockFilesystem.Setup(x => x.ReadFile(path)).Returns(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(TestString)));

            // BlobsPath is the root the provider puts in front of the patient folder, and both
            // path and the local path in the patient-zero test start with it.
            mockBlobConfig.Setup(x => x.BlobsPath).Returns(blobPath);
        }

        [Fact]
        public void TestGetBlobSummariesTIFFImage()
        {
            // For Pathology the provider goes straight to the image type lookup. The test expects
            // one summary with sequence 1, TIF mapped to image/tiff, and no call to the HL7
            // factory.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns("TIF");

            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );

            var result = dataobject.GetBlobSummaries(PatientID, DocumentID, BlobFile.BlobFileType.Pathology); //Pathology results

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(DocumentID), Times.Once);
            mockHl7Factory.Verify(x => x.CreateHL7Message(TestString), Times.Never);


            Assert.Single(result); //just 1 item
            
            Assert.Equal(PatientID, result[0].PatientID);
            Assert.Equal(DocumentID, result[0].DocumentID);
            Assert.Equal(1, result[0].DocumentSequence);
            Assert.Equal("image/tiff", result[0].FileType);
        }

        [Fact]
        public void TestGetBlobSummariesJPEGImage()
        {
            // The flow is the same as in the TIFF test, but the type is JPG, which the provider is
            // expected to map to image/jpeg.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns("JPG");

            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );

            var result = dataobject.GetBlobSummaries(PatientID, DocumentID, BlobFile.BlobFileType.Pathology); //Pathology results

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(DocumentID), Times.Once);
            mockHl7Factory.Verify(x => x.CreateHL7Message(TestString), Times.Never);


            Assert.Single(result); //just 1 item
            
            Assert.Equal(PatientID, result[0].PatientID);
            Assert.Equal(DocumentID, result[0].DocumentID);
            Assert.Equal(1, result[0].DocumentSequence);
            Assert.Equal("image/jpeg", result[0].FileType);
        }


        [Fact]
        public void TestGetBlobSummariesUnknownImage()
        {
            // An empty image type falls back to text/html, still as a single summary with sequence
            // 1.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns("");

            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );

            var result = dataobject.GetBlobSummaries(PatientID, DocumentID, BlobFile.BlobFileType.Pathology); //Pathology results

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(DocumentID), Times.Once);
            mockHl7Factory.Verify(x => x.CreateHL7Message(TestString), Times.Never);


            Assert.Single(result); //just 1 item
            
            Assert.Equal(PatientID, result[0].PatientID);
            Assert.Equal(DocumentID, result[0].DocumentID);
            Assert.Equal(1, result[0].DocumentSequence);
            Assert.Equal("text/html", result[0].FileType);
        }

        [Fact]
        public void TestGetBlobSummariesResult()
        {
            // The Result type skips the image lookup entirely, which Times.Never verifies below.
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns(""); // Assume not returning TIFF or JPEG

            // The zip entry name uses forward slashes. With PatientID 123 the zip is read from
            // path, and the stream it returns feeds the factory setup.
            var internalPath = "CRS_EDOCUMENT/DATA/" + DocumentID.ToString();
            mockFilesystem.Setup(x => x.ReadFileFromBlobZip(path, internalPath , BlobFile.BlobFileType.Result)).Returns(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(TestString)));

            
            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );
            
            var result = dataobject.GetBlobSummaries(PatientID, DocumentID, BlobFile.BlobFileType.Result);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(DocumentID), Times.Never);
            mockHl7Factory.Verify(x => x.CreateHL7Message(TestString), Times.Once);
            mockFilesystem.Verify(x => x.ReadFileFromBlobZip(path, internalPath, BlobFile.BlobFileType.Result), Times.Once);


            // Three summaries come out of the four OBX segments. DocumentSequence follows the OBX
            // set IDs, so the first two are 1 and 5, not list positions.
            Assert.Equal(3, result.Count); //3 items from HL7, the reminder has no data.

            Assert.Equal(PatientID, result[0].PatientID);
            Assert.Equal(DocumentID, result[0].DocumentID);
            Assert.Equal(1, result[0].DocumentSequence);
            Assert.Equal(5, result[1].DocumentSequence);

            Assert.Equal("application/pdf", result[0].FileType);
            Assert.Equal("text/*", result[1].FileType);
        }

        [Fact]
        public void TestGetBlobSummariesPatientIDZero()
        {
            // Shadows the class-level path. For patient 0 the expected file sits under this range
            // folder plus 0000000000, and it is read as a plain file rather than from a zip.
            string path = @"C:\RenmeraData\blobs\0000000000-0000000999\";

            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns(""); // Assume not returning TIFF or JPEG

            // This name is backslash-separated, unlike the zip entry name, because it is joined
            // onto a file-system path.
            var internalPath = "CRS_EDOCUMENT\\DATA\\" + DocumentID.ToString();
            string filePath = path + "0000000000\\" + internalPath;
            mockFilesystem.Setup(x => x.ReadFile(filePath)).Returns(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(TestString)));
            
            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );

            // PatientID 0 switches the provider from the zip read to ReadFile, as the
            // verifications below require. The same three summaries come back, with PatientID 0
            // carried onto them.
            var result = dataobject.GetBlobSummaries(0, DocumentID, BlobFile.BlobFileType.Result);

            mockResultDocQuery.Verify(x => x.GetImageDocFileType(DocumentID), Times.Never);
            mockHl7Factory.Verify(x => x.CreateHL7Message(TestString), Times.Once);
            mockFilesystem.Verify(x => x.ReadFileFromBlobZip(path, internalPath, BlobFile.BlobFileType.Result), Times.Never);
            mockFilesystem.Verify(x => x.ReadFile(filePath), Times.Once);


            Assert.Equal(3, result.Count); //3 items from HL7, the reminder has no data.

            Assert.Equal(0, result[0].PatientID);
            Assert.Equal(DocumentID, result[0].DocumentID);
            Assert.Equal(1, result[0].DocumentSequence);
            Assert.Equal(5, result[1].DocumentSequence);

            Assert.Equal("application/pdf", result[0].FileType);
            Assert.Equal("text/*", result[1].FileType);
        }

        

        [Fact]
        public void TestGetBlobFileResultSeq1PDF()
        {
            // Sequence 1 selects the PDF-coded ED segment, so the returned blob is expected to
            // have type application/pdf and a stream that reads back as TestString.
            int sequence = 1;
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns(""); // Assume not returning TIFF or JPEG

            var internalPath = "CRS_EDOCUMENT/DATA/" + DocumentID.ToString();
            mockFilesystem.Setup(x => x.ReadFileFromBlobZip(path, internalPath , BlobFile.BlobFileType.Result)).Returns(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(TestString)));
            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );
            // GetResultBlob uses the same zip read and HL7 parse as the summaries. The test
            // expects it to return the entry whose set ID equals sequence.
            var result = dataobject.GetResultBlob(PatientID, DocumentID, sequence);

            // StreamReader reads from the stream's current position, so the provider has to return
            // result.File positioned at its start for the content to match.
            var sr = new StreamReader(result.File);
            string fileContent = sr.ReadToEnd();

            Assert.Equal(fileContent, TestString);
            // MediaTypeHeaderValue compares by value, so the returned FileType must be
            // application/pdf with no extra parameters.
            Assert.Equal(result.FileType, new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf"));
        }

        [Fact]
        public void TestGetBlobFileResultSeq5TXT()
        {
            int sequence = 5;
            mockResultDocQuery.Setup(x => x.GetImageDocFileType(DocumentID)).Returns(""); // Assume not returning TIFF or JPEG

            var internalPath = "CRS_EDOCUMENT/DATA/" + DocumentID.ToString();
            mockFilesystem.Setup(x => x.ReadFileFromBlobZip(path, internalPath , BlobFile.BlobFileType.Result)).Returns(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(TestString)));
            var dataobject= new BlobProvider(
                    mockHl7Factory.Object,
                    mockResultDocQuery.Object,
                    mockFilesystem.Object,
                    mockBlobConfig.Object,
                    mockLogger.Object
                    );
            var result = dataobject.GetResultBlob(PatientID, DocumentID, sequence);

            var sr = new StreamReader(result.File);
            string fileContent = sr.ReadToEnd();

            Assert.Equal(fileContent, TestString);
            Assert.Equal(result.FileType, new System.Net.Http.Headers.MediaTypeHeaderValue("text/*"));
        }
    }
}
