/*
 * Checks ClinicQuery.GetActiveClinics against an in-memory mock of SuperplusDB whose CLINICS set
 * holds three clinics: two with ISACTIVE "Y" and one with "N". The constructor builds the rows and
 * wires them into the mocked context. xUnit constructs the class anew for each Fact, so every test
 * starts from the same fresh data. The tests cover mapping CLINIC columns onto the result's
 * properties, filtering by clinic code, leaving out inactive clinics, and matching a code given
 * without its trailing space.
 */
using System;
using System.Linq;
using EF6Model.Superplus;
using EntityFrameworkMock;
using Xunit;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Superplus
{
    public class ClinicsQueryTests
    {

        private readonly CLINIC[] clinics;
        private readonly DbContextMock<SuperplusDB> mockContext;
        private readonly DbSetMock<CLINIC> mockClinic;
        public ClinicsQueryTests()
        {
            clinics = new CLINIC[]
            {
                new CLINIC
                {
                    // The trailing space is deliberate. The tests expect this code to come back
                    // with the space intact, and expect a lookup by "M1" without the space to
                    // still find this row.
                    CLINIC_CODE = "M1 ",
                    CLINIC_NAME = "Test Clinic",
                    CLINIC_TYPE = "General",
                    ADDRESS_LINE_1 = "Line 1",
                    ADDRESS_LINE_2 = "Line 2",
                    POSTCODE = "3000",
                    SUBURB_TOWN = "Melbourne",
                    PHONE_NUMBER_1 = "1",
                    PHONE_NUMBER_2 = "2",
                    PHONE_NUMBER_3 = "3",
                    FAX_NUMBER = "4",
                    OPENING_TIME = new DateTime(1900,1,1,8,0,0),
                    ISACTIVE = "Y"
                },
                new CLINIC
                {
                    CLINIC_CODE = "ME2",
                    CLINIC_NAME = "Test Clinic 2",
                    CLINIC_TYPE = "General",
                    ADDRESS_LINE_1 = "Line 1",
                    ADDRESS_LINE_2 = "Line 2",
                    POSTCODE = "3000",
                    SUBURB_TOWN = "Melbourne",
                    PHONE_NUMBER_1 = "1",
                    PHONE_NUMBER_2 = "2",
                    PHONE_NUMBER_3 = "3",
                    FAX_NUMBER = "4",
                    OPENING_TIME = new DateTime(1900,1,1,8,0,0),
                    ISACTIVE = "Y"
                },
                new CLINIC
                {
                    CLINIC_CODE = "ABC",
                    CLINIC_NAME = "INACTIVE",
                    CLINIC_TYPE = "General",
                    ADDRESS_LINE_1 = "Line 1",
                    ADDRESS_LINE_2 = "Line 2",
                    POSTCODE = "3000",
                    SUBURB_TOWN = "Melbourne",
                    PHONE_NUMBER_1 = "1",
                    PHONE_NUMBER_2 = "2",
                    PHONE_NUMBER_3 = "3",
                    FAX_NUMBER = "4",
                    OPENING_TIME = new DateTime(1900,1,1,8,0,0),
                    ISACTIVE = "N"
                }
            };
            // CreateDbSetMock backs the CLINICS property with the clinics array, so ClinicQuery
            // reads these three rows rather than a database. The returned set mock is kept in
            // mockClinic, but no test here reads that field.
            mockContext = new DbContextMock<SuperplusDB>("connection");
            mockClinic = mockContext.CreateDbSetMock(x => x.CLINICS, clinics);
        }


        /// <summary>
        /// Passing null applies no code filter. Of the three rows only the two active ones are
        /// expected. The first is expected to be "M1 ", so the field checks below assume the seed
        /// order is kept.
        /// </summary>
        [Fact]
        public void GetActiveClinicsTestFields()
        {
            //arrange
            var target = new ClinicQuery(mockContext.Object);
            //act
            var res = target.GetActiveClinics(null);
            //assert
            Assert.Equal(2,res.Count());

            var item = res.First();

            Assert.Equal("M1 ",item.ClinicCode);
            Assert.Equal("Test Clinic", item.ClinicName);
            Assert.Equal("General", item.Type);
            Assert.Equal("Line 1", item.AddressLine1);
            Assert.Equal("Line 2", item.AddressLine2);
            Assert.Equal("3000", item.PostCode);
            Assert.Equal("Melbourne", item.Suburb);
            Assert.Equal("1", item.Phone1);
            Assert.Equal("2", item.Phone2);
            Assert.Equal("3", item.Phone3);
            Assert.Equal("4", item.Fax);
            // OPENING_TIME is seeded as 08:00 on a placeholder day, and the test expects the whole
            // DateTime copied unchanged, date part included.
            Assert.Equal(new DateTime(1900, 1, 1, 8, 0, 0), item.OpeningTime);
        }

        [Fact]
        public void GetActiveClinicsTestByCode()
        {
            //arrange
            var target = new ClinicQuery(mockContext.Object);
            //act
            var res = target.GetActiveClinics("M1 ");
            //assert
            Assert.Single(res);
            var item = res.First();
            Assert.Equal("M1 ",item.ClinicCode);
        }

        /// <summary>
        /// "ABC" exists but has ISACTIVE "N", so a matching code alone is not enough. The empty
        /// result shows the active filter still applies when a code is given.
        /// </summary>
        [Fact]
        public void GetActiveClinicsTestByCodeInactive()
        {
            //arrange
            var target = new ClinicQuery(mockContext.Object);
            //act
            var res = target.GetActiveClinics("ABC");
            //assert
            Assert.Empty(res);
        }

        /// <summary>
        /// Passing "M1" must find the row stored as "M1 " and return the stored value with its
        /// space. The match therefore ignores the trailing space while the output keeps it.
        /// </summary>
        [Fact]
        public void GetActiveClinicsTestByCodeNoSpace()
        {
            //arrange
            var target = new ClinicQuery(mockContext.Object);
            //act
            var res = target.GetActiveClinics("M1");
            //assert
            Assert.Single(res);
            var item = res.First();
            Assert.Equal("M1 ", item.ClinicCode);
        }
    }
}
