using Xunit;
using RenmeraAPI.Providers.RawTables;
using NLog;
using static RenmeraAPI.Providers.RawTables.Search;
using Microsoft.Extensions.Logging;
using Moq;
using EntityFrameworkMock;
using EF6Model.Clinplus;
using EF6Model.Superplus;

namespace UnitTests.RawAccessTests {
    /// <summary>
    /// Tests for RawGeneralProvider.ParseInputString. It accepts either a base64 string or raw
    /// JSON, and both forms must yield the same SearchTerm.
    /// </summary>
    public class RawGeneralSearchTests {
        // 48, Patient table and Equal operator, see JSON object
        private const string base64Query = "eyJQcmVkaWNhdGVUeXBlIjoiUGFyYW1ldGVyIiwiVGVybXMiOm51bGwsIlBhcmFtZXRlciI6IlBBVElF" +
            "TlRfSUQiLCJWYWx1ZSI6IjQ4IiwiT3BlcmF0b3IiOiJFcXVhbCJ9";
        /// <summary>
        /// The same search as plain JSON. ParseStringEncodedSearch asserts the same three values as
        /// the base64 test, so keep the two constants in step.
        /// </summary>
        private const string query = "{\"PredicateType\":\"Parameter\",\"Terms\":null,\"Parameter\":\"PATIENT_ID\",\"Value\":\"48\",\"Operator\":\"Equal\"}";

        //use EntityFrameworkMock.Moq to create an EF in memory test context for superplus and clinplus
        private readonly DbContextMock<SuperplusDB> mockSuperplus;
        private readonly DbContextMock<ClinplusDB> mockClinplus;
        private readonly Mock<ILogger<RawGeneralProvider>> mockLogger;

        /// <summary>
        /// xUnit builds a new instance for every Fact, so each test gets its own mocks.
        /// </summary>
        public RawGeneralSearchTests() {
            mockSuperplus = new DbContextMock<SuperplusDB>();
            mockClinplus = new DbContextMock<ClinplusDB>();
            mockLogger = new Mock<ILogger<RawGeneralProvider>>();
        }


        [Fact]
        public void ParseBase64EncodedSearch() {
            //very basic Test, to see if the parsing of the base64 search query in `RawGeneralProvider`
            //Works as expected.

            
            //Creation of an instance of `RawGeneralProvider` requires the Clinplus and Superplus EF contexts
            var rawGeneralProvider = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            SearchTerm search = rawGeneralProvider.ParseInputString(base64Query);

            //We're expecting there to be only one search, ie parameter is: PATIENT_ID, value is: 48, TermType is: Parameter

            Assert.Equal("48", search.Value);
            Assert.Equal("PATIENT_ID", search.Parameter);
            Assert.Equal(TermType.Parameter, search.PredicateType);
        }
        [Fact]
        public void ParseStringEncodedSearch() {
            var rawGeneralProvider = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);

            SearchTerm search = rawGeneralProvider.ParseInputString(query);

            Assert.Equal("48", search.Value);
            Assert.Equal("PATIENT_ID", search.Parameter);
            Assert.Equal(TermType.Parameter, search.PredicateType);
        }

        /// <summary>
        /// In this case `dasdasdASasfsdfgkgsdkfgsdkgfdfvaskjgfas` is not a valid Base64 nor is it a valid JSON
        /// so the parse attempts should fail correctly.
        /// </summary>
        [Fact]
        public void ParseInvalidData() {
            var rawGeneralProvider = new RawGeneralProvider(mockSuperplus.Object, mockClinplus.Object, mockLogger.Object);
            // Assert.Fail throws xUnit's own exception, not RawTableException, so the catch below
            // does not swallow it.
            try {
                SearchTerm search = rawGeneralProvider.ParseInputString("dasdasdASasfsdfgkgsdkfgsdkgfdfvaskjgfas");
                Assert.Fail("Exception should have been thrown above");
            } catch (RawTableException e) {
                // The message is compared exactly, so rewording it in the provider breaks this
                // test.
                Assert.Equal("Failed to parse search query, see InnerException for details", e.Message);
            }
        }
    }
}
