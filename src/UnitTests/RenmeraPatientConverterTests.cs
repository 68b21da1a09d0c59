/*
 * Tests RenmeraPatientConverter, which maps an HL7 FHIR Patient onto a patient object made by a
 * mocked IRenmeraPatientFactory. It reports problems through an OperationOutcome out parameter. A
 * convertible patient gives a filled result and a null outcome, while a patient with no Id gives a
 * null result and a set outcome.
 */
using EntityFrameworkMock;
using Hl7.Fhir.Model;
using Microsoft.Extensions.Logging;
using Moq;
using Moq.Language.Flow;
using System;
using Xunit;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
    public class RenmeraPatientConverterTests
    {
        private readonly Mock<IRenmeraPatientFactory> mockFactory;
        private readonly Mock<ILogger<RenmeraPatientConverter>> mockLogger;

        public RenmeraPatientConverterTests()
        {
            mockFactory = new Mock<IRenmeraPatientFactory>();
            mockLogger = new Mock<ILogger<RenmeraPatientConverter>>();

            // Every CreatePatient call within a test returns this one instance, so the assertions
            // read the fields the converter wrote onto it.
            mockFactory.Setup(x => x.CreatePatient()).Returns(new RenmeraAPI.DataObjects.RenmeraPatient());
        }

        public Hl7.Fhir.Model.Patient CreateTestPatient()
        {
            var p = new Hl7.Fhir.Model.Patient();
            p.Id = "1000";
            return p;
        }

        [Fact]
        public void TestPatientOfficialName()
        {
            var obj = new RenmeraPatientConverter(mockFactory.Object,mockLogger.Object);
            var patient = CreateTestPatient();
            var name=HumanName.ForFamily("Test").WithGiven("Patient");
            name.Use=HumanName.NameUse.Official;
            patient.Name.Add(name);

            // The official HumanName supplies both FamilyName and GivenName on the result.
            var results = obj.ConvertFromFhir(patient,out OperationOutcome outcome);

            mockFactory.Verify(x => x.CreatePatient(), Times.Once);
            Assert.NotNull(results);
            Assert.Equal("Test",results.FamilyName);
            Assert.Equal("Patient",results.GivenName);
            Assert.Null(outcome);
        }

        [Fact]
        public void TestPatientHasID()
        {
            var obj = new RenmeraPatientConverter(mockFactory.Object, mockLogger.Object);
            var patient = new Hl7.Fhir.Model.Patient();
            var name = HumanName.ForFamily("Test").WithGiven("Patient");
            name.Use = HumanName.NameUse.Official;
            patient.Name.Add(name);

            var results = obj.ConvertFromFhir(patient, out OperationOutcome outcome);

            // The factory is still called once for a patient with no Id, so the object must be
            // created before the missing Id is rejected.
            mockFactory.Verify(x => x.CreatePatient(), Times.Once);
            Assert.Null(results);
            Assert.NotNull(outcome);
        }
    }
}
