/*
 * Exercises ResultDocumentQuery against an in-memory mocked ClinplusDB seeded with three small
 * tables: reference results, image-document pages and images. Each test builds a fresh query over
 * the shared context and calls one lookup, using either a key that links through the seed rows or
 * one that matches nothing. It then checks the returned fields, a null or an empty list.
 */
using EF6Model.Clinplus;
using EntityFrameworkMock;
using System;
using Xunit;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Clinplus
{
    public class ResultDocumentQueryTests
    {
        private readonly CRS_REF_RESULT[] results;
        private readonly CRS_IMAGE2[] image2s;
        private readonly IMAGE[] images;
        private readonly DbContextMock<ClinplusDB> mockContext;

        public ResultDocumentQueryTests()
        {
            // Both results belong to patient 11421, but only result 187 leads to seeded pages,
            // since no CRS_IMAGE2 row carries IMAGE_DOC_ID 2.
            results = new CRS_REF_RESULT[]
            {
                new CRS_REF_RESULT { RESULT_ID = 187, PATIENT_ID = 11421, EDOC_ID = 74, IMAGE_DOC_ID = 1 },
                new CRS_REF_RESULT { RESULT_ID = 192, PATIENT_ID = 11421, EDOC_ID = 114, IMAGE_DOC_ID = 2 },
            };

            // Three pages of image document 1, seconds apart, whose page numbers follow the order
            // of the image ids they point to.
            image2s = new CRS_IMAGE2[]
            {
                new CRS_IMAGE2{IMAGE_DOC_ID = 1, IMAGE_ID = 1001, PAGE_NO = 1, DOCUMENT_DATETIME = new DateTime(2019, 6, 5, 11, 24, 11)},
                new CRS_IMAGE2{IMAGE_DOC_ID = 1, IMAGE_ID = 1002, PAGE_NO = 2, DOCUMENT_DATETIME = new DateTime(2019, 6, 5, 11, 24, 23)},
                new CRS_IMAGE2{IMAGE_DOC_ID = 1, IMAGE_ID = 1003, PAGE_NO = 3, DOCUMENT_DATETIME = new DateTime(2019, 6, 5, 11, 24, 44)},
            };

            // Each page's image has a different extension, so the assertions can tell which IMAGE
            // row was joined to which page.
            images = new IMAGE[]
            {
                new IMAGE{IMAGE_ID = 1001, PATIENT_ID = 11421, FILE_EXTENSION = "JPG"},
                new IMAGE{IMAGE_ID = 1002, PATIENT_ID = 11421, FILE_EXTENSION = "TIFF"},
                new IMAGE{IMAGE_ID = 1003, PATIENT_ID = 11421, FILE_EXTENSION = "JPEG"},
            };
            // The object array is passed to the mocked ClinplusDB as constructor arguments, and
            // the DbSet mocks below serve the seed arrays as table contents.
            mockContext = new DbContextMock<ClinplusDB>(new object[] { "connection" });
            mockContext.CreateDbSetMock(x => x.CRS_REF_RESULT, results);
            mockContext.CreateDbSetMock(x => x.CRS_IMAGE2, image2s);
            mockContext.CreateDbSetMock(x => x.IMAGE, images);
        }

        [Fact]
        public void GetEDocDataTestFields()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            // Result 187 has EDOC_ID 74 and patient 11421, which come back as Id and PatientId.
            var edoc = rdq.GetEDocData(187);

            Assert.Equal(11421, edoc.PatientId);
            Assert.Equal(74, edoc.Id);
        }

        [Fact]
        public void GetEDocDataTestNoResult()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            var edoc = rdq.GetEDocData(220);

            Assert.Null(edoc);
        }

        [Fact]
        public void GetImageDocDataTestFields()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            // Traced: result 187 gives IMAGE_DOC_ID 1, which has three CRS_IMAGE2 rows; each joins
            // to the IMAGE with the same id for its extension, and the rows are expected in page
            // order.
            var data = rdq.GetImageDocData(187);

            Assert.Equal(3, data.Count);

            Assert.Equal(11421, data[0].PatientId);
            Assert.Equal(1001, data[0].Id);
            Assert.Equal(1, data[0].PageNo);
            Assert.Equal("JPG", data[0].FileExtension);
            Assert.Equal(1, data[0].ImageDocID);

            Assert.Equal(11421, data[1].PatientId);
            Assert.Equal(1002, data[1].Id);
            Assert.Equal(2, data[1].PageNo);
            Assert.Equal("TIFF", data[1].FileExtension);
            Assert.Equal(1, data[1].ImageDocID);

            Assert.Equal(11421, data[2].PatientId);
            Assert.Equal(1003, data[2].Id);
            Assert.Equal(3, data[2].PageNo);
            Assert.Equal("JPEG", data[2].FileExtension);
            Assert.Equal(1, data[2].ImageDocID);
        }

        [Fact]
        public void GetImageDocDataTestNoMatch()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            // No result has id 225, so an empty list, not null, is expected.
            var data = rdq.GetImageDocData(225);

            Assert.Empty(data);
        }

        [Fact]
        public void GetImageDocDateTest()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            // Of document 1's three timestamps, the expected one is page 1's, 11:24:11, which is
            // also the earliest.
            var date = rdq.GetImageDocDate(1);

            Assert.Equal(new DateTime(2019, 6, 5, 11, 24, 11), date);
        }

        [Fact]
        public void GetImageDocDateTestNoMatch()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            var date = rdq.GetImageDocDate(143);

            Assert.Null(date);
        }

        [Fact]
        public void GetImageDocFileTypeTest()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            // This lookup takes an IMAGE_ID rather than a document id, so 1001 maps to the JPG
            // row.
            var filetype = rdq.GetImageDocFileType(1001);

            Assert.Equal("JPG", filetype);
        }

        [Fact]
        public void GetImageDocFileTypeTestNoMatch()
        {
            var rdq = new ResultDocumentQuery(mockContext.Object);
            var filetype = rdq.GetImageDocFileType(10011);

            Assert.Null(filetype);
        }
    }
}
