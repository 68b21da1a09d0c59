/*
 * Runs the service end to end over HTTP against the shared ServiceFixture, one test per endpoint
 * behaviour, checking answers against the seeded databases and the blob zip the fixture writes.
 * Most tests use service.Get, which prefixes /api/v1/, sends the bearer token obtained when the
 * fixture started, and fails on any non-success status. Tests that expect an error status or need
 * a different caller use service.Client or a new client directly.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace UnitTests.EndToEnd
{
    /// <summary>
    /// One test a job of the service, through its endpoint, on the seeded test databases.
    /// </summary>
    [Collection("Service")]
    public class EndToEndTests
    {
        private readonly ServiceFixture service;

        /// <summary>
        /// xUnit passes in the one ServiceFixture shared by the Service collection, so a patient
        /// added by one test stays in the databases for the others.
        /// </summary>
        public EndToEndTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public async Task SignInRefusedWithWrongPassword()
        {
            // SignIn returns the JSON body without checking the status, so the error object can be
            // read.
            var answer = await service.SignIn("PDAWSON", "wrong");
            Assert.Equal("invalid_grant", answer.GetProperty("error").GetString());
        }

        [Fact]
        public async Task EndpointsNeedAToken()
        {
            // A new client carries no bearer token, unlike service.Client.
            var response = await service.Factory.CreateClient().GetAsync("/api/v1/doctor");
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task SearchPatientsByNameText()
        {
            // The comma-separated search text must match exactly one patient; Assert.Single fails
            // on none or on several.
            var patients = await service.Get("patients?search=Paul,Mary");
            Assert.Equal(1001, Assert.Single(patients.EnumerateArray()).GetProperty("Id").GetInt32());
        }

        [Fact]
        public async Task FindPatientsMatchingFields()
        {
            // Posted directly rather than through Get because this search takes a JSON body; a
            // fragment of a family name matches one patient.
            var response = await service.Client.PostAsJsonAsync("/api/v1/patients/search", new { FamilyName = "Thom" });
            var patients = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(1002, Assert.Single(patients.EnumerateArray()).GetProperty("Id").GetInt32());
        }

        [Fact]
        public async Task ReadPatientWithClinicsPreferredContact()
        {
            var patient = await service.Get("patients/1001");
            Assert.Equal("Mary", patient.GetProperty("GivenName").GetString());
            // PreferredContact is compared as text, so it must be serialised by name rather than
            // by number.
            Assert.Equal("Mobile", patient.GetProperty("PreferredContact").GetString());
        }

        [Fact]
        public async Task AddAndChangePatientFromFhir()
        {
            // The new resource carries id "0", and the id the service assigns comes back in the
            // response body.
            var added = await SendFhir(HttpMethod.Post, "patients", "0", "Jones");
            int id = (await added.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("Id").GetInt32();
            Assert.Equal("Jones", (await service.Get("patients/" + id)).GetProperty("FamilyName").GetString());

            // The PUT carries the same id in the path and in the resource and must answer 204 No
            // Content.
            var changed = await SendFhir(HttpMethod.Put, "patients/" + id, id.ToString(), "Smith");
            Assert.Equal(HttpStatusCode.NoContent, changed.StatusCode);
            Assert.Equal("Smith", (await service.Get("patients/" + id)).GetProperty("FamilyName").GetString());
        }

        [Fact]
        public async Task AddPatientWithoutIdGivesOperationOutcome()
        {
            // A Patient with neither id nor name must be refused with 400 and a FHIR
            // OperationOutcome body.
            var response = await service.Client.PostAsync("/api/v1/patients", new StringContent("{\"resourceType\":\"Patient\",\"gender\":\"female\"}", Encoding.UTF8, "application/fhir+json"));
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("OperationOutcome", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PatientHistory()
        {
            var history = await service.Get("patients/1001/history");
            // One call returns the next appointment together with exactly one encounter and one
            // recall.
            Assert.Equal(2, history.GetProperty("NextAppointment").GetProperty("AppointmentID").GetInt32());
            Assert.Single(history.GetProperty("Encounters").EnumerateArray());
            Assert.Single(history.GetProperty("Recalls").EnumerateArray());
        }

        [Fact]
        public async Task PatientRecallsEncountersResultsAndNextAppointment()
        {
            Assert.Equal("Blood pressure check", (await service.Get("patients/1001/recalls"))[0].GetProperty("RecallType").GetString());
            // The first segment of the first encounter holds the problem text and its first
            // referral.
            var segment = (await service.Get("patients/1001/encounters"))[0].GetProperty("Segments")[0];
            Assert.Equal("Bronchitis", segment.GetProperty("ProblemText").GetString());
            Assert.Equal("Chest X-ray PA", segment.GetProperty("Referrals")[0].GetProperty("Description").GetString());
            Assert.Equal(2, (await service.Get("patients/1001/results")).GetArrayLength());
            // StartTime is compared as a string, so it must be serialised without an offset.
            Assert.Equal("2099-01-05T10:00:00", (await service.Get("patients/1001/nextappointment")).GetProperty("StartTime").GetString());
        }

        [Fact]
        public async Task SignedInDoctorsDetails()
        {
            // The doctor endpoint answers with an array, and the signed-in user is its first
            // entry.
            var doctor = (await service.Get("doctor"))[0];
            Assert.Equal("Dr Paul Dawson", doctor.GetProperty("Name").GetString());
            Assert.Equal("2121331W", doctor.GetProperty("TreatingDoctorLocations")[0].GetProperty("ProviderNumber").GetString());
        }

        [Fact]
        public async Task DoctorDashboard()
        {
            var dashboard = await service.Get("doctor/dashboard");
            Assert.Equal("Renmera Test Practice", dashboard.GetProperty("PracticeName").GetString());
            Assert.Equal(2, dashboard.GetProperty("ResultCount").GetInt32());
        }

        [Fact]
        public async Task StaffWithoutDoctorCodeHasNoDashboardAndNoResults()
        {
            var client = service.NewClient();
            // A separate client signed in as another staff user, so service.Client keeps the first
            // user's token.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await service.SignIn("RECEPTION", "secret")).GetProperty("accessToken").GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/v1/doctor/dashboard")).StatusCode);
            // A user without a doctor code gets 404 for the dashboard but still a plain count of
            // zero for results.
            Assert.Equal("0", await client.GetStringAsync("/api/v1/doctor/results/count"));
        }

        [Fact]
        public async Task DoctorsAppointmentsForADayWithSlots()
        {
            var day = await service.Get("doctor/appointments?date=2026-03-02");
            // TotalCount counts appointments and Slots lists the day's slots separately: one and
            // four for the seeded day.
            Assert.Equal(1, day.GetProperty("TotalCount").GetInt32());
            Assert.Equal(4, day.GetProperty("Slots").GetArrayLength());
        }

        [Fact]
        public async Task DoctorsCurrentResultsAndCount()
        {
            Assert.Equal(2, (await service.Get("doctor/results")).GetArrayLength());
            // The list and the count endpoint must agree.
            Assert.Equal(2, (await service.Get("doctor/results/count")).GetInt32());
        }

        [Fact]
        public async Task UnreadIntramailCount()
        {
            Assert.Equal(1, (await service.Get("doctor/intramail/unread")).GetInt32());
        }

        [Fact]
        public async Task ActiveClinics()
        {
            Assert.Equal("Main Clinic", (await service.Get("clinics?code=med"))[0].GetProperty("ClinicName").GetString());
        }

        [Fact]
        public async Task ResultContentsAndPage()
        {
            var contents = await service.Get("results/1?type=EDoc");
            // FirstPage.Data is base64 in the JSON; decoded, it is the text of OBX 1 in the
            // fixture's zip.
            Assert.Equal("Haemoglobin 135 g/L", Encoding.UTF8.GetString(contents.GetProperty("FirstPage").GetProperty("Data").GetBytesFromBase64()));
            // Image 5 of the fixture's zip is served with its JPEG type.
            Assert.Equal("image/jpeg", (await service.Get("results/1001/5/pages/1?type=Results")).GetProperty("MimeType").GetString());
            foreach (var summary in (await service.Get("patients/1001/results")).EnumerateArray())
            {
                // JsonElement.ToString gives a number's digits and a string's value without
                // quotes, so the summary's fields drop straight into the URL.
                var response = await service.Client.GetAsync($"/api/v1/results/{summary.GetProperty("ResultID")}?type={summary.GetProperty("DocumentType")}");
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
        }

        [Fact]
        public async Task TiffPageThatTheTiffDoesNotHoldIsNotFound()
        {
            Assert.Equal("image/png", (await service.Get("results/1001/6/pages/2?type=Results")).GetProperty("MimeType").GetString());
            // The TIFF has two pages, so page 3 is past the end and page 0 comes before the first:
            // pages count from 1.
            Assert.Equal(HttpStatusCode.NotFound, (await service.Client.GetAsync("/api/v1/results/1001/6/pages/3?type=Results")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await service.Client.GetAsync("/api/v1/results/1001/6/pages/0?type=Results")).StatusCode);
        }

        [Fact]
        public async Task DocumentBlobsAndBlobFile()
        {
            Assert.Equal(1, (await service.Get("blobs/1001/1"))[0].GetProperty("DocumentSequence").GetInt32());
            // The file for sequence 1 is served as the plain text of OBX 1.
            Assert.Equal("Haemoglobin 135 g/L", await service.Client.GetStringAsync("/api/v1/blobs/1001/1/1"));
        }

        [Fact]
        public async Task ImageDocumentBlobFile()
        {
            Assert.Equal("image/jpeg", (await service.Get("blobs/1001/5?type=DICOMImage"))[0].GetProperty("FileType").GetString());
            var response = await service.Client.GetAsync("/api/v1/blobs/1001/5/1?type=DICOMImage");
            Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
            // The first two bytes must be the ones the fixture wrote at the start of image 5,
            // showing the file passes through with no text re-encoding.
            Assert.Equal(new byte[] { 0xff, 0xd8 }, (await response.Content.ReadAsByteArrayAsync())[..2]);
        }

        [Fact]
        public async Task RawTables()
        {
            // Table and schema listings come back as HTML, so the test looks for a cell instead of
            // parsing JSON.
            Assert.Contains("<td>UNIFIED_APPOINTMENTS</td>", await service.Client.GetStringAsync("/api/v1/raw/Superplus/tables"));
            Assert.Contains("<td>FILE_EXTENSION</td>", await service.Client.GetStringAsync("/api/v1/raw/Clinplus/image/schema"));
            Assert.Equal("Paul", (await service.Get("raw/Superplus/PATIENTS/1001")).GetProperty("FAMILY_NAME").GetString());
            var search = "{\"PredicateType\":\"Parameter\",\"Parameter\":\"GIVEN_NAME\",\"Value\":\"Mary\",\"Operator\":\"StartsWithIgnoreCase\"}";
            // The predicate is JSON sent as one escaped query value; two PATIENTS rows have a
            // given name that starts with the value, ignoring case.
            Assert.Equal(2, (await service.Get("raw/Superplus/PATIENTS?search=" + System.Uri.EscapeDataString(search))).GetArrayLength());
        }

        [Fact]
        public async Task RawSchemaOfUnknownTableIsBadRequest()
        {
            // An unknown table name gives a 400 whose body names the table.
            var response = await service.Client.GetAsync("/api/v1/raw/Superplus/NO_SUCH_TABLE/schema");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("NO_SUCH_TABLE does not exist", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ClientConfigurationForHost()
        {
            var configuration = await service.Get("clientconfiguration?host=pc1");
            // The path for host pc1 starts with the host name and a colon.
            Assert.StartsWith("pc1:", configuration.GetProperty("SuperplusPath").GetString());
        }

        private Task<HttpResponseMessage> SendFhir(HttpMethod method, string url, string id, string family)
        {
            // Built by concatenation, so id and family must not contain quotes or backslashes; the
            // given name is always the same.
            string json = "{\"resourceType\":\"Patient\",\"id\":\"" + id + "\",\"name\":[{\"use\":\"official\",\"family\":\"" + family + "\",\"given\":[\"Ann\"]}]}";
            return service.Client.SendAsync(new HttpRequestMessage(method, "/api/v1/" + url) { Content = new StringContent(json, Encoding.UTF8, "application/fhir+json") });
        }
    }
}
