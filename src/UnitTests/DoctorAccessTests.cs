/*
 * Tests that TreatingDoctorProvider turns a username into doctor details through IDoctorQuery,
 * with the query and the logger replaced by Moq mocks. The constructor builds one doctor record
 * that holds three clinic locations. Each test sets up the mock so the provider first resolves a
 * username to a doctor code and then fetches the details for that code. An empty code from the
 * first lookup must give an empty result.
 */
using System;
using System.Collections.Generic;
using RenmeraAPI.Authentication;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;
using EntityFrameworkMock;
using Moq;
using Moq.Language.Flow;
using Xunit;
using Microsoft.Extensions.Logging;
using Renmera.Encryption;
using EF6Model.Superplus;
using System.Data.Entity;

namespace UnitTests
{
    public class TreatingDoctorAccessTests
    {
        private readonly Mock<IDoctorQuery> mockDoctorQuery;
        private readonly Mock<ILogger<TreatingDoctorProvider>> mockLogger;
        private readonly string invaliddoctorid = "test";
        private readonly string validDoctorId = "PDawson";
        private readonly string doctorcode = "PD";
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so the constructor fills these
        /// lists afresh and no entries carry over between tests.
        /// </summary>
        private readonly List<TreatingDoctorLocation> treatingdoctorlocations = new List<TreatingDoctorLocation>();
        private readonly List<TreatingDoctor> treatingdoctordetails = new List<TreatingDoctor>();

        /// <summary>
        /// Appends one location to treatingdoctorlocations; the doctor record holds this same list
        /// object, so its locations are whatever has been added here.
        /// </summary>
        private void CreateTreatingDoctorLocations(string doccode, string cliniccode, string providernumber)
        {
            var x = new TreatingDoctorLocation()
            {
                DoctorCode = doccode,
                ClinicCode = cliniccode,
                ProviderNumber = providernumber
            };
            treatingdoctorlocations.Add(x);
        }

        public TreatingDoctorAccessTests()
        {
            mockDoctorQuery = new Mock<IDoctorQuery>();
            mockLogger = new Mock<ILogger<TreatingDoctorProvider>>();

            // All three locations share the doctor code and provider number and differ only by
            // clinic code.
            CreateTreatingDoctorLocations("PD", "MED", "2121331W");
            CreateTreatingDoctorLocations("PD", "BR1", "2121331W");
            CreateTreatingDoctorLocations("PD", "BR3", "2121331W");

            var x = new TreatingDoctor()
            {
                DoctorCode = "PD",
                Title = "Dr",
                GivenName = "Paul",
                FamilyName = "Dawson",
                HomeAddressLine1 = "10 Sample Lane",
                HomeAddressLine2 = "",
                HomeSuburbTown = "Melbourne City",
                HomePostcode = "3000",
                HomePhoneNumber = "0300000001",
                HomeFaxNumber = "",
                MobilePhoneNumber = "0400000001",
                DoctorTypeDescription = "GP",
                CompanyName = "RENMERA",
                Name = "Paul Dawson",
                Quals = "",
                PrescriberNo = "987777",
                Email = "test.email.com.au",
                TreatingDoctorLocations = treatingdoctorlocations
            };
            treatingdoctordetails.Add(x);
        }

        [Fact]
        public void TestGetTreatingDoctorDetailsInvalidDoctorCode()
        {
            // Only the invalid username is set up, and GetDoctorDetails has no setup at all; the
            // empty code returned here is the case the provider must turn into an empty result.
            mockDoctorQuery.Setup(x => x.GetDoctorCodeFromUsername(invaliddoctorid)).Returns("");
            var obj = new TreatingDoctorProvider(mockDoctorQuery.Object, mockLogger.Object);

            var results = obj.GetTreatingDoctorDetails(invaliddoctorid);

            Assert.Empty(results);
        }

        [Fact]
        public void TestGetTreatingDoctorDetailsValidDoctorCode()
        {
            // Moq matches these setups by argument, so the provider gets the prepared list only if
            // it passes the exact code from the first lookup into GetDoctorDetails.
            mockDoctorQuery.Setup(x => x.GetDoctorCodeFromUsername(validDoctorId)).Returns(doctorcode);
            mockDoctorQuery.Setup(x => x.GetDoctorDetails(doctorcode)).Returns(treatingdoctordetails);
            var obj = new TreatingDoctorProvider(mockDoctorQuery.Object, mockLogger.Object);

            var results = obj.GetTreatingDoctorDetails(validDoctorId);

            Assert.Single(results);
            Assert.Equal("Paul Dawson", results[0].Name);
        }
    }
}
