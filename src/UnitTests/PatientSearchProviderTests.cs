/*
 * Tests how PatientSearchProvider turns a free-text name search into the SQL filter text and
 * Firebird parameters it passes to IPatientQuery.DistinctPatients. Each test stubs
 * DistinctPatients with a callback that asserts the exact filter string and the ordered parameter
 * list, returns one canned patient, and then verifies that the call happened once. Space-separated
 * tokens match each word, and each pair of neighbouring words, against given_name, popular_name
 * and family_name. Comma-separated tokens tie the part before the comma mainly to family_name and
 * the part after it to given_name and popular_name. GetWhereFilterClause is stubbed so that its
 * output is the same in every test.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Moq;
using Xunit;
using Xunit.Sdk;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.Database;
using FirebirdSql.Data.FirebirdClient;
using System.Linq;
using System.Data.Common;

namespace UnitTests
{
    /// <summary>
    /// xUnit builds a new instance of this class for every test, so the mocks, their setups and the
    /// fixture list never carry over from one test to the next.
    /// </summary>
    public class PatientSearchTests
    {
        /// <summary>
        /// Stands in for the database layer; each test configures it, and the provider under test
        /// receives its Object.
        /// </summary>
        private readonly Mock<IPatientQuery> mockPatientQuery;
        /// <summary>
        /// Passed to the provider only to satisfy its constructor; no test asserts anything about
        /// logging.
        /// </summary>
        private readonly Mock<ILogger<PatientSearchProvider>> mockLogger;

        /// <summary>
        /// Builds one RenmeraPatient from positional values and appends it to zedmedpatients.
        /// BirthDate goes through Convert.ToDateTime, so the string must parse in the current
        /// culture; the ISO form used below does.
        /// </summary>
        private void CreateRenmeraPatient(int Id, string iHi, string MedicareNumber, string AtsiStatus, string FamilyName, string GivenName, string Title, string Gender, string BirthDate, int Age, string PreferredContact, string HomeAddressLine1, string HomeSuburb, string HomePostcode, string StatusCode)
        {
            RenmeraPatient renmeraPatient = new RenmeraPatient
            {
                Id = Id,
                Ihi = iHi,
                MedicareNumber = MedicareNumber,
                AtsiStatus = AtsiStatus,
                FamilyName = FamilyName,
                GivenName = GivenName,
                Title = Title,
                Gender = Gender,
                BirthDate = Convert.ToDateTime(BirthDate),
                Age = Age,
                PreferredContact = PreferredContact,
                HomeAddressLine1 = HomeAddressLine1,
                HomeSuburb = HomeSuburb,
                HomePostcode = HomePostcode,
                StatusCode = StatusCode
            };
            zedmedpatients.Add(renmeraPatient);
            return;
        }

        /// <summary>
        /// Inputs for the six tests: tokens 1 to 3 are plain space-separated names, and tokens 4 to
        /// 6 put a family part before a comma.
        /// </summary>
        private readonly string searchToken1 = "Mary";
        private readonly string searchToken2 = "Mary Paul";
        private readonly string searchToken3 = "Mary Ann Paul";
        /// <summary>
        /// No space after the comma here; token 6 has one, which tests the trimming.
        /// </summary>
        private readonly string searchToken4 = "Paul,Mary";
        private readonly string searchToken5 = "Paul,Mary Ann";
        private readonly string searchToken6 = "Ann Paul, Mary";

        private readonly List<string> _whereclause1 = new List<string>();

        /// <summary>
        /// An instance field, so it starts empty for each test before the constructor fills it.
        /// </summary>
        private readonly List<RenmeraPatient> zedmedpatients = new List<RenmeraPatient>();

        /// <summary>
        /// Creates fresh mocks with no setups, so each test's own Setup calls fully define how the
        /// query behaves.
        /// </summary>
        public PatientSearchTests()
        {
            mockPatientQuery = new Mock<IPatientQuery>();
            mockLogger = new Mock<ILogger<PatientSearchProvider>>();
            _whereclause1.Add("");

            // Renmera patient records
            CreateRenmeraPatient(10, "", "12341234123", "0", "Paul", "Mary", "Mrs", "F", "1952-03-05T00:00:00", 62, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
            CreateRenmeraPatient(20, "", "12341234123", "0", "Paul", "Mary Ann", "Mrs", "F", "1952-03-05T00:00:00", 62, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
            CreateRenmeraPatient(30, "", "12341234123", "0", "Thomas", "Mary", "Ms", "F", "1982-03-05T00:00:00", 32, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
            CreateRenmeraPatient(40, "", "12341234123", "0", "Thomas", "Mary Ann", "Mrs", "F", "1952-03-05T00:00:00", 62, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
            CreateRenmeraPatient(50, "", "12341234123", "0", "Ann Paul", "Mary Ann", "Mrs", "F", "1952-03-05T00:00:00", 62, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
            CreateRenmeraPatient(60, "", "12341234123", "0", "Ann Paul", "Mary", "Ms", "F", "1982-03-05T00:00:00", 32, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");

            // Ensure no match only on given names.
            CreateRenmeraPatient(70, "", "12341234123", "0", "Jodie", "Mary", "Ms", "F", "1982-03-05T00:00:00", 32, "Mobile", "12 Example Rd", "SAMPLEVILLE", "7000", "CUR");
        }

        /// <summary>
        /// A single word gives one parameter, p0 = MARY, matched as a prefix against all three name
        /// columns inside one bracketed OR group.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken1_Dependent_of_Parameter_Order()
        {
            // Stubbed for any clause list, so the provider gets the same value whatever clauses it
            // builds; the tests check only the name filter handed to DistinctPatients.
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            // The Returns callback runs inside the provider's own call, so its assertions see the
            // exact filter and parameter list the provider built. Any difference in whitespace,
            // including the CRLF breaks and the trailing space, fails the test.
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    Assert.Equal(
                        "AND (UPPER(given_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p0) ", filter);
                    // Exactly one parameter for a one-word search, so no joined phrase is
                    // generated.
                    Assert.Single(fbparams);
                    // Parameter names leave out the @ that the filter text uses to refer to them.
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    // Values are upper-cased to match the UPPER() applied to each column, which
                    // makes the prefix match ignore case.
                    Assert.Equal("MARY", fbparams[0].Value);
                    // One canned patient, so the provider has a row to map into its results.
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary",
                            FamilyName = "Jane"
                            }
                    };
                    return retval;
                });
            // Built after the setups, with the mocked query and logger passed through the
            // constructor.
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            // Runs the search with the plain token; the callback's assertions run only if the
            // provider reaches DistinctPatients.
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken1, 1, null);
            // Because the assertions live in the callback, a provider that never called
            // DistinctPatients would pass without this check.
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }

        /// <summary>
        /// Mary Paul splits into MARY and PAUL. The first word gets its own all-column group (p0).
        /// The second word shares an AND group with the joined phrase MARY PAUL (p1, p2), so a row
        /// matches if PAUL or the whole phrase is a prefix of any name column.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken2_Dependent_of_Parameter_Order()
        {
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    // Layout matters: each OR continuation starts with four spaces, and every line
                    // but the last ends with a space before CRLF.
                    Assert.Equal(
                        "AND (UPPER(given_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p0) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(given_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p2) ", filter);
                    // The order is fixed: a word's own value comes before the phrase that ends
                    // with it, giving p0=MARY, p1=PAUL, p2=MARY PAUL.
                    Assert.Equal(3, fbparams.Count);
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    Assert.Equal("MARY", fbparams[0].Value);
                    Assert.Equal("p1", fbparams[1].ParameterName);
                    Assert.Equal("PAUL", fbparams[1].Value);
                    Assert.Equal("p2", fbparams[2].ParameterName);
                    Assert.Equal("MARY PAUL", fbparams[2].Value);
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary",
                            FamilyName = "Paul"
                            }
                    };
                    return retval;
                });
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            // Same call as the first test with only the token changed, so any difference in the
            // expected filter comes from how the provider splits the text.
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken2, 1, null);
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }

        /// <summary>
        /// Three words extend the same pattern: MARY alone (p0), then ANN or MARY ANN (p1, p2),
        /// then PAUL or ANN PAUL (p3, p4). Each phrase joins a word to the one before it, so no
        /// parameter holds all three words.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken3_Dependent_of_Parameter_Order()
        {
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    Assert.Equal(
                        "AND (UPPER(given_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p0) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(given_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p2) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p3 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p3 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p3 \r\n" +
                        "    OR UPPER(given_name) STARTS WITH @p4 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p4 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p4) ", filter);
                    // Traced count: one parameter for the first word plus two for each later word,
                    // 1 + 2 + 2 = 5.
                    Assert.Equal(5, fbparams.Count);
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    Assert.Equal("MARY", fbparams[0].Value);
                    Assert.Equal("p1", fbparams[1].ParameterName);
                    Assert.Equal("ANN", fbparams[1].Value);
                    Assert.Equal("p2", fbparams[2].ParameterName);
                    Assert.Equal("MARY ANN", fbparams[2].Value);
                    Assert.Equal("p3", fbparams[3].ParameterName);
                    Assert.Equal("PAUL", fbparams[3].Value);
                    Assert.Equal("p4", fbparams[4].ParameterName);
                    // The last phrase pairs PAUL with ANN, the word just before it, not with MARY.
                    Assert.Equal("ANN PAUL", fbparams[4].Value);
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary Ann",
                            FamilyName = "Paul"
                            }
                    };
                    return retval;
                });
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken3, 1, null);
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }

        /// <summary>
        /// With a comma, PAUL before it (p0) is matched against family_name only, and MARY after it
        /// (p1) against given_name and popular_name only, each in its own AND group.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken4_Order_Independent_of_Parameter_Order()
        {
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    Assert.Equal(
                        "AND (UPPER(family_name) STARTS WITH @p0) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p1) ", filter);
                    // Two parameters, one per side of the comma; a single word on each side gets
                    // no joined phrase.
                    Assert.Equal(2, fbparams.Count);
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    Assert.Equal("PAUL", fbparams[0].Value);
                    Assert.Equal("p1", fbparams[1].ParameterName);
                    Assert.Equal("MARY", fbparams[1].Value);
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary",
                            FamilyName = "Paul"
                            }
                    };
                    return retval;
                });
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken4, 1, null);
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }

        /// <summary>
        /// After the comma, Mary Ann gives MARY (p1) and the phrase MARY ANN (p2) in separate AND
        /// groups over given_name and popular_name. ANN alone gets no parameter, unlike the
        /// space-separated case in token 3.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken5_Order_Independent_of_Parameter_Order()
        {
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    // Neither given-name group includes family_name, so the comma limits them to
                    // given and popular names.
                    Assert.Equal(
                        "AND (UPPER(family_name) STARTS WITH @p0) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p1 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p1) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p2) ", filter);
                    Assert.Equal(3, fbparams.Count);
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    Assert.Equal("PAUL", fbparams[0].Value);
                    Assert.Equal("p1", fbparams[1].ParameterName);
                    Assert.Equal("MARY", fbparams[1].Value);
                    Assert.Equal("p2", fbparams[2].ParameterName);
                    Assert.Equal("MARY ANN", fbparams[2].Value);
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary Ann",
                            FamilyName = "Paul"
                            }
                    };
                    return retval;
                });
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken5, 1, null);
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }

        /// <summary>
        /// Before the comma, Ann Paul gives ANN (p0), matched against all three columns, and the
        /// phrase ANN PAUL (p1), matched against family_name only; PAUL alone gets no parameter.
        /// MARY (p2) after the comma goes to the given-name group.
        /// </summary>
        [Fact]
        public void SearchPatients_BySearchToken6_Order_Independent_of_Parameter_Order()
        {
            mockPatientQuery.Setup(x => x.GetWhereFilterClause(It.IsAny<List<string>>())).Returns("");
            mockPatientQuery.Setup(x => x.DistinctPatients(
                It.IsAny<string>(),
                    It.IsAny<List<FbParameter>>(),
                    It.IsAny<int?>(),
                    It.IsAny<int>()))
                .Returns((string filter,
                    List<FbParameter> fbparams,
                    int? from,
                    int take)
                    =>
                {
                    // Group order follows the words: the all-column ANN group, then family_name
                    // for ANN PAUL, then given and popular names for MARY.
                    Assert.Equal(
                        "AND (UPPER(given_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p0 \r\n" +
                        "    OR UPPER(family_name) STARTS WITH @p0) \r\n" +
                        "AND (UPPER(family_name) STARTS WITH @p1) \r\n" +
                        "AND (UPPER(given_name) STARTS WITH @p2 \r\n" +
                        "    OR UPPER(popular_name) STARTS WITH @p2) ", filter);
                    Assert.Equal(3, fbparams.Count);
                    Assert.Equal("p0", fbparams[0].ParameterName);
                    Assert.Equal("ANN", fbparams[0].Value);
                    Assert.Equal("p1", fbparams[1].ParameterName);
                    Assert.Equal("ANN PAUL", fbparams[1].Value);
                    Assert.Equal("p2", fbparams[2].ParameterName);
                    // MARY has no leading space, so the space after the comma is trimmed before
                    // upper-casing.
                    Assert.Equal("MARY", fbparams[2].Value);
                    List<RenmeraPatient> retval = new List<RenmeraPatient>
                    {
                        new RenmeraPatient
                            {
                            GivenName = "Mary",
                            FamilyName = "Ann Paul"
                            }
                    };
                    return retval;
                });
            PatientSearchProvider patientSearchProvider = new PatientSearchProvider(mockPatientQuery.Object, mockLogger.Object);
            List<PatientSearchResult> patientSearchResults = patientSearchProvider.SearchPatients(searchToken6, 1, null);
            // As in the other tests, confirms the single DistinctPatients call that carried these
            // assertions.
            mockPatientQuery.Verify(x => x.DistinctPatients(It.IsAny<string>(),
                                                            It.IsAny<List<FbParameter>>(),
                                                            It.IsAny<int?>(),
                                                            It.IsAny<int>()),
                                        Times.Once);
        }
    }
}
