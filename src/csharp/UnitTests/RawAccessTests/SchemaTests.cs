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
            mockSuperplus.CreateDbSetMock(x => x.UNIFIED_APPOINTMENTS, null);
            mockSuperplus.CreateDbSetMock(x => x.PATIENTS, null);
        }

        [Fact]
        public void GetTableListSuperplus()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            var results = obj.GetDatabaseTables(UseDB.Superplus);

            Assert.Equal(157, results.Length);
            Assert.Equal("BANKLIST_TRANSFERS", results[28]);
            Assert.Equal("SUBSYSTEM", results[118]);
        }

        [Fact]
        public void GetTableListClinplus()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            var results = obj.GetDatabaseTables(UseDB.Clinplus);

            Assert.Equal(99, results.Length);
            Assert.Equal("CRS_ENC_TEMPLATE_FORM", results[28]);
            Assert.Equal("OUTBOX_CONTENT", results[84]);
        }

        [Fact]
        public void GetTableSchemaUnifiedAppointments()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            var results =  obj.GetTableSchema(UseDB.Superplus, "unified_appointments");

            Assert.Equal("APPOINTMENT_ID", results[0].Name);
            Assert.True(results[0].PrimaryKey);
            Assert.Equal(typeof (int), results[0].Type);
            Assert.Equal(29, results.Count);
            Assert.Equal("RESOURCE_ID", results[3].Name);
            Assert.False(results[3].PrimaryKey);
            Assert.Equal(typeof (Nullable<int>), results[3].Type);
            Assert.Equal("PATIENT_NAME", results[12].Name);
            Assert.Equal(62, results[12].Size);
            Assert.Equal(typeof (string), results[12].Type);
            Assert.Equal("NOTES", results[18].Name);
            Assert.Equal(typeof (string), results[18].Type);
        }

        [Fact]
        public void InvalidTableName()
        {
            var obj = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);
            try
            {
                object results = obj.GetFromTableByID(UseDB.Superplus, "NOT_A_TABLE", "123");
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
                object results = obj.GetFromTableByID(UseDB.Superplus, "PATIENTS", "a");
            }
            catch (RawTableException exception)
            {
                Assert.Equal("Failed generating query, see InnerException for details", exception.Message);
            }
        }
    }
}
