/*
 * Tests ClinicDetailsProvider.GetActiveClinics against a mocked IClinicQuery. They check that a
 * clinic code reaches the query upper-cased, that null reaches it unchanged, and that the mocked
 * clinic list comes back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using Moq;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;
using Xunit;

namespace UnitTests
{
    public class ClinicDetailsTests
    {
        private readonly Mock<IClinicQuery> mockClinicQuery;
        private const string CClinicCode = "med";

        public ClinicDetailsTests()
        {
            mockClinicQuery = new Mock<IClinicQuery>();
        }

        [Fact]
        public void GetActiveClinicsTest()
        {
            // The setup matches only the upper-cased code. If the provider passed "med" as given,
            // this setup would not apply and the Verify below would fail.
            mockClinicQuery.Setup(x => x.GetActiveClinics(CClinicCode.ToUpper()))
                .Returns(new List<ClinicDetails>
                {
                    new ClinicDetails
                    {
                        ClinicCode = CClinicCode.ToUpper()
                    }
                });
            
            var dataObject = new ClinicDetailsProvider(mockClinicQuery.Object);

            var clinics = dataObject.GetActiveClinics(CClinicCode);
            
            mockClinicQuery.Verify(x => x.GetActiveClinics(CClinicCode.ToUpper()), Times.Once);
            Assert.Equal(CClinicCode.ToUpper(), clinics.First().ClinicCode);
        }

        [Fact]
        public void GetActiveClinicsTestDefaultNull()
        {
            // Null requests every clinic, so the provider has to forward null itself rather than
            // altering it for the setup and the Verify to match.
            mockClinicQuery.Setup(x => x.GetActiveClinics(null))
                .Returns(new List<ClinicDetails>
                {
                    new ClinicDetails
                    {
                        ClinicCode = CClinicCode.ToUpper()
                    }
                });
            
            var dataObject = new ClinicDetailsProvider(mockClinicQuery.Object);

            var clinics = dataObject.GetActiveClinics(null); //get all codes
            
            mockClinicQuery.Verify(x => x.GetActiveClinics(null), Times.Once);
            Assert.Equal(CClinicCode.ToUpper(), clinics.First().ClinicCode);
        }
    }
}
