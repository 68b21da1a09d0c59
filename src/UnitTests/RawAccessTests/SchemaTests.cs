/*
 * Tests RawGeneralProvider, which lists tables, describes column schemas and reads rows by id for
 * two Entity Framework contexts chosen by UseDB. Both contexts are built through
 * EntityFrameworkMock. The expected table lists and schemas come from the entity model itself,
 * while the constructor only mocks sets for the two tables the tests name. A bad table name or a
 * bad id must surface as a RawTableException with a fixed message.
 */
using EF6Model.Clinplus;
using EF6Model.Superplus;
using EntityFrameworkMock;
using Microsoft.Extensions.Logging;
using Moq;
using System;
using System.Linq;
using Xunit;
using RenmeraAPI.Providers.RawTables;

namespace UnitTests.RawAccessTests
{
    public class SchemaTests
    {
        private readonly DbContextMock<SuperplusDB> mockSuperplus;
        private readonly DbContextMock<ClinplusDB> mockClinplus;
        private readonly Mock<ILogger<RawGeneralProvider>> mockLogger;

        public SchemaTests()
        {
            mockSuperplus = new DbContextMock<SuperplusDB>();
            mockClinplus = new DbContextMock<ClinplusDB>();
            mockLogger = new Mock<ILogger<RawGeneralProvider>>();
            // Registers mock sets for the two tables the tests reach by name; no entities are
            // passed for either.
            mockSuperplus.CreateDbSetMock(x => x.UNIFIED_APPOINTMENTS, null);
            mockSuperplus.CreateDbSetMock(x => x.PATIENTS, null);
        }

        [Fact]
        public void GetTableListSuperplus()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            var results = obj.GetDatabaseTables(UseDB.Superplus);

            // The count and the two positions pin down both how many tables there are and the
            // order of the returned array, so a change to the model's table set or to the listing
            // order breaks this test.
            Assert.Equal(23, results.Length);
            Assert.Equal("CLINICS", results[2]);
            Assert.Equal("STAFF", results[18]);
        }

        [Fact]
        public void GetTableListClinplus()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            var results = obj.GetDatabaseTables(UseDB.Clinplus);

            Assert.Equal(14, results.Length);
            Assert.Equal("CRS_ENC_SEGMENT", results[2]);
            Assert.Equal("IMAGE", results[13]);
        }

        [Fact]
        public void GetTableSchemaUnifiedAppointments()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            // The table name is passed in lower case while the columns come back in upper case, so
            // the lookup must ignore case.
            var results =  obj.GetTableSchema(UseDB.Superplus, "unified_appointments");

            Assert.Equal("APPOINTMENT_ID", results[0].Name);
            Assert.True(results[0].PrimaryKey);
            Assert.Equal(typeof (int), results[0].Type);
            Assert.Equal(10, results.Count);
            Assert.Equal("RESOURCE_ID", results[3].Name);
            Assert.False(results[3].PrimaryKey);
            // A nullable column reports Nullable<int> rather than int, which keeps it apart from
            // the non-null key column checked above.
            Assert.Equal(typeof (Nullable<int>), results[3].Type);
            Assert.Equal("PATIENT_NAME", results[8].Name);
            Assert.Equal(62, results[8].Size);
            Assert.Equal(typeof (string), results[8].Type);
            Assert.Equal("NOTES", results[9].Name);
            Assert.Equal(typeof (string), results[9].Type);
        }

        [Fact]
        public void InvalidTableName()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);
            try
            {
                object results = obj.GetFromTableByID(UseDB.Superplus, "NOT_A_TABLE", "123");
                // Assert.Fail throws an xUnit exception that the catch below does not match, so
                // the test fails if the call returns. Any other exception type also escapes and
                // fails the test.
                Assert.Fail("Exception should have been thrown above");
            } 
            catch(RawTableException exception)
            {
                Assert.Equal("Table name NOT_A_TABLE does not exist in database", exception.Message);
            }
        }

        [Fact]
        public void InvalidDataType()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);
            try
            {
                // PATIENTS exists, so here the failure must come from the id "a" while the query
                // is built. The message points to the inner exception rather than naming the
                // table.
                object results = obj.GetFromTableByID(UseDB.Superplus, "PATIENTS", "a");
                Assert.Fail("Exception should have been thrown above");
            }
            catch (RawTableException exception)
            {
                Assert.Equal("Failed generating query, see InnerException for details", exception.Message);
            }
        }
    }
}
