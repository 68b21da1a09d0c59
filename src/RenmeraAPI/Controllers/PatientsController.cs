/*
 * Serves patient endpoints under api/v1/patients: search, get, add, change, and each patient's
 * history, recalls, encounters, results and next appointment. Each action passes its arguments to
 * an injected query or provider and wraps what comes back; Found turns a null into 404. Add and
 * Change read the body as FHIR Patient JSON through ReadFhirPatient, which gives back the
 * converted patient or a ready 400 answer. The action returns that answer when it is set, and only
 * otherwise writes to the database. History and encounters also pass the signed-in user's doctor
 * code.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/patients")]
    public class PatientsController : RenmeraController
    {
        private readonly IPatientQuery patientQuery;
        private readonly PatientSearchProvider patientSearchProvider;
        private readonly RenmeraPatientConverter patientConverter;
        private readonly PatientHistoryProvider patientHistoryProvider;
        private readonly RecallProvider recallProvider;
        private readonly IPatientEncounterProvider encounterProvider;
        private readonly IResultSummaryProvider resultSummaryProvider;
        private readonly IAppointmentProvider appointmentProvider;

        public PatientsController(IPatientQuery patientQuery, PatientSearchProvider patientSearchProvider, RenmeraPatientConverter patientConverter,
            PatientHistoryProvider patientHistoryProvider, RecallProvider recallProvider, IPatientEncounterProvider encounterProvider,
            IResultSummaryProvider resultSummaryProvider, IAppointmentProvider appointmentProvider)
        {
            this.patientQuery = patientQuery;
            this.patientSearchProvider = patientSearchProvider;
            this.patientConverter = patientConverter;
            this.patientHistoryProvider = patientHistoryProvider;
            this.recallProvider = recallProvider;
            this.encounterProvider = encounterProvider;
            this.resultSummaryProvider = resultSummaryProvider;
            this.appointmentProvider = appointmentProvider;
        }

        /// <summary>
        /// When no take is given, 20 patients are asked for; a null from is passed on as it is.
        /// </summary>
        [HttpGet]
        public ActionResult Search(string search, int? from, int take = 20)
        {
            return Ok(patientSearchProvider.SearchPatients(search, take, from));
        }

        [HttpPost("search")]
        public ActionResult Find(RenmeraPatient search)
        {
            return Ok(patientQuery.SearchPatients(search));
        }

        [HttpGet("{id:int}")]
        public ActionResult Get(int id)
        {
            var patient = patientQuery.GetPatientFromID(id);
            // SetPreferredContact runs only on a found patient; a null goes on to Found, which
            // answers 404.
            if (patient != null)
            {
                patientQuery.SetPreferredContact(patient);
            }
            return Found(patient);
        }

        [HttpPost]
        public async Task<ActionResult> Add()
        {
            var patient = await ReadFhirPatient();
            // When Outcome is set, the 400 answer is returned and InsertPatient is never called.
            return patient.Outcome ?? Ok(new { Id = patientQuery.InsertPatient(patient.Patient) });
        }

        [HttpPut("{id:int}")]
        public async Task<ActionResult> Change(int id)
        {
            var patient = await ReadFhirPatient();
            // A false from UpdatePatientWithID gives 404 and a true gives 204 with no body.
            return patient.Outcome ?? (patientQuery.UpdatePatientWithID(id, patient.Patient) ? NoContent() : NotFound());
        }

        [HttpGet("{id:int}/history")]
        public ActionResult History(int id)
        {
            // Each use of DoctorCode resolves the signed-in user's doctor code through the
            // request's services.
            return Found(patientHistoryProvider.GetHistoryForPatient(id, DoctorCode));
        }

        [HttpGet("{id:int}/recalls")]
        public ActionResult Recalls(int id, int? from, int take = 20)
        {
            // Recalls default to 20 a page, encounters to 5 and results to 10.
            return Ok(recallProvider.GetRecallsForPatient(id, from, take));
        }

        [HttpGet("{id:int}/encounters")]
        public ActionResult Encounters(int id, int? from, int take = 5)
        {
            return Ok(encounterProvider.GetPatientEncounters(id, DoctorCode, from, take));
        }

        [HttpGet("{id:int}/results")]
        public ActionResult Results(int id, int? from, int take = 10)
        {
            return Ok(resultSummaryProvider.GetCurrentResultSummariesForPatient(id, from, take));
        }

        [HttpGet("{id:int}/nextappointment")]
        public ActionResult NextAppointment(int id)
        {
            return Found(appointmentProvider.GetNextAppointmentForPatient(id));
        }

        /// <summary>
        /// The FHIR Patient of the body as a RenmeraPatient, or the 400 answer with the OperationOutcome that says why not.
        /// </summary>
        private async Task<(RenmeraPatient Patient, ActionResult Outcome)> ReadFhirPatient()
        {
            string json = await new StreamReader(Request.Body).ReadToEndAsync();
            // This stays null when deserialization throws, so the tuple then holds a null patient
            // next to a set outcome.
            RenmeraPatient patient = null;
            OperationOutcome outcome;
            try
            {
                // ConvertFromFhir sets outcome itself; when it leaves outcome null, no 400 answer
                // is made.
                patient = patientConverter.ConvertFromFhir(new FhirJsonDeserializer().Deserialize<Patient>(json), out outcome);
            }
            catch (Exception exception) when (exception is DeserializationFailedException || exception is JsonException)
            {
                // Only FHIR and System.Text.Json parse failures become an outcome; any other
                // exception propagates to the caller.
                outcome = OperationOutcome.ForMessage(exception.Message, OperationOutcome.IssueType.Invalid);
            }
            // Whenever there is an outcome, a 400 answer is built with its FHIR JSON, even if a
            // patient was also converted.
            return (patient, outcome == null ? null : new ContentResult { StatusCode = 400, Content = outcome.ToJson(), ContentType = "application/fhir+json" });
        }
    }
}
