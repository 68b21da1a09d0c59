/*
 * Reads and writes patients in the Superplus PATIENTS table and maps them to RenmeraPatient.
 * CFields pairs each RenmeraPatient property with its column, and reflection over it drives four
 * things: the entity mapping in ToRenmeraPatient, the write-back in CopyFields, the filters in
 * SearchPatients (which skips Age), and the column list of the raw DistinctPatients query. An
 * entry added to CFields therefore reaches all four. Inserts take their id from the patient id
 * generator before saving. JoinConditions builds the filter text that DistinctPatients splices
 * into its SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using EF6Model.Superplus;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Extensions.Logging;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public class PatientQuery : IPatientQuery
    {
        /// <summary>
        /// Each RenmeraPatient field and the PATIENTS column that holds it.
        /// </summary>
        private static readonly (string Field, string Column)[] CFields =
        {
            ("Ihi", "EHEALTHID"), ("IhiRecordStatus", "EHEALTHID_RECORD_STATUS"), ("IhiNumberStatus", "EHEALTHID_NUMBER_STATUS"),
            ("MedicareNumber", "MEDICARE_NUMBER"), ("MedicareNumberExpiry", "MEDICARE_NUMBER_EXPIRY"),
            ("HealthCareCard", "PATIENT_HEALTH_CARE_CARD"), ("HealthCareCardExpiry", "PATIENT_HLTH_CARE_CARD_EX_DATE"),
            ("DvaNumber", "VETERAN_AFFAIRS_NUMBER"), ("DvaNumberExpiry", "VETERAN_FILE_NUMBER_EXPIRY_DATE"),
            ("Gender", "GENDER"), ("GivenName", "GIVEN_NAME"), ("FamilyName", "FAMILY_NAME"), ("Title", "TITLE"), ("Initial", "INITIAL"),
            ("PopularName", "POPULAR_NAME"), ("BirthDate", "DATE_OF_BIRTH"), ("Age", "AGE"), ("AtsiStatus", "ATSI"), ("Email", "EMAIL_ADDRESS"),
            ("HomePhone", "HOME_PHONE"), ("WorkPhone", "WORK_PHONE"), ("MobilePhone", "MOBILE_PHONE"),
            ("HomeAddressLine1", "HOME_ADDRESS_LINE_1"), ("HomeAddressLine2", "HOME_ADDRESS_LINE_2"), ("HomePostcode", "HOME_POSTCODE"),
            ("HomeSuburb", "HOME_SUBURB_TOWN"), ("MailingAddressLine1", "MAILING_ADDRESS_LINE_1"), ("MailingAddressLine2", "MAILING_ADDRESS_LINE_2"),
            ("MailingPostcode", "MAILING_POSTCODE"), ("MailingSuburb", "MAILING_SUBURB_TOWN"), ("StatusCode", "STATUS_CODE"),
            ("EmergencyContactName", "EMERG_CONTACT_NAME"), ("EmergencyContactHomePhone", "EMERG_CONTACT_HOME_PHONE"),
            ("EmergencyContactMobilePhone", "EMERG_CONTACT_MOBILE_PHONE"), ("EmergencyContactWorkPhone", "EMERG_CONTACT_WORK_PHONE"),
            ("NextOfKin", "NOK_NAME"), ("NextOfKinRelationship", "NOK_RELATIONSHIP"), ("NextOfKinHomePhone", "NOK_HOME_PHONE"),
            ("NextOfKinMobilePhone", "NOK_MOBILE_PHONE"), ("NextOfKinWorkPhone", "NOK_WORK_PHONE")
        };

        /// <summary>
        /// DistinctPatients fills the placeholders: {0} is the row count for FIRST, {1} the rows to
        /// skip, {2} the aliased column list and {3} the AND-joined filter. PATIENT_ID &gt; 0 keeps
        /// zero and negative ids out. Ordering ends with PATIENT_ID, so rows with equal names keep
        /// a fixed order across pages.
        /// </summary>
        const string CDistinctPatientsQuery = @"SELECT FIRST {0} SKIP {1} DISTINCT
                    PATIENT_ID as Id, {2}
                    FROM PATIENTS
                    WHERE PATIENT_ID > 0 
                    {3}
                    ORDER BY FAMILY_NAME, GIVEN_NAME, PATIENT_ID";

        private readonly SuperplusDB superplus;
        private readonly IPatientIDGenerator patientIDGenerator;
        private readonly ILogger<PatientQuery> logger;
        private readonly IRawSqlRunner<SuperplusDB> rawSql;

        public PatientQuery(SuperplusDB superplus, IPatientIDGenerator patientIDGenerator, ILogger<PatientQuery> logger, IRawSqlRunner<SuperplusDB> rawSql)
        {
            this.superplus = superplus;
            this.patientIDGenerator = patientIDGenerator;
            this.logger = logger;
            this.rawSql = rawSql;
        }

        public bool IsValidPatientID(int patientId)
        {
            return superplus.PATIENTS.Any(p => p.PATIENT_ID == patientId);
        }

        public RenmeraPatient GetPatientFromID(int patientId)
        {
            var patient = superplus.PATIENTS.FirstOrDefault(p => p.PATIENT_ID == patientId);
            // A missing patient gives null rather than an exception.
            return patient == null ? null : ToRenmeraPatient(patient);
        }

        /// <summary>
        /// Where the patient has no preferred contact method, the default method of the clinic of the patient's file number.
        /// </summary>
        public void SetPreferredContact(RenmeraPatient patient)
        {
            // A value that is only whitespace counts as none and is replaced.
            if (!string.IsNullOrWhiteSpace(patient.PreferredContact))
            {
                return;
            }

            // File numbers lead to their clinics, and each clinic's default contact method id is
            // looked up for its description. When the patient has file numbers at several clinics,
            // the query sets no order, so which clinic wins isn't fixed. When no row matches,
            // PreferredContact is set to null.
            patient.PreferredContact = superplus.PATIENT_FILE_NUMBERS
                .Where(f => f.PATIENT_ID == patient.Id)
                .Join(superplus.CLINICS, f => f.CLINIC_CODE, c => c.CLINIC_CODE, (f, c) => c.DEFAULTPREFERREDCONTACTMETHOD)
                .Join(superplus.LUCONTACTMETHOD, m => m, l => l.ID, (m, l) => l.DESCRIPTION)
                .FirstOrDefault();
        }

        public PatientHistory GetPatientHistoryFromID(int patientId)
        {
            // Null when no patient has the id.
            return superplus.PATIENTS
                .Where(p => p.PATIENT_ID == patientId)
                .Select(p => new PatientHistory
                {
                    PatientID = p.PATIENT_ID,
                    FamilyName = p.FAMILY_NAME,
                    GivenName = p.GIVEN_NAME,
                    Gender = p.GENDER,
                    BirthDate = p.DATE_OF_BIRTH,
                    Age = p.AGE,
                    HomeAddressLine1 = p.HOME_ADDRESS_LINE_1,
                    HomeAddressLine2 = p.HOME_ADDRESS_LINE_2,
                    HomePostcode = p.HOME_POSTCODE,
                    HomeSuburb = p.HOME_SUBURB_TOWN,
                    HomePhone = p.HOME_PHONE,
                    MobilePhone = p.MOBILE_PHONE
                })
                .FirstOrDefault();
        }

        /// <summary>
        /// Writes every field of the patient onto the record with the id; false when there is no such record.
        /// </summary>
        public bool UpdatePatientWithID(int patientId, RenmeraPatient patient)
        {
            var record = superplus.PATIENTS.FirstOrDefault(p => p.PATIENT_ID == patientId);
            if (record == null)
            {
                logger.LogWarning("No patient {PatientId} to update", patientId);
                return false;
            }

            // CopyFields writes every CFields column, so a property left null in patient clears
            // its column. Id and PreferredContact are not written.
            CopyFields(patient, record);
            superplus.SaveChanges();
            return true;
        }

        /// <summary>
        /// Adds the patient under the next id of the generator and returns that id.
        /// </summary>
        public int InsertPatient(RenmeraPatient patient)
        {
            // The generator is called before anything is saved, so that id is used up even if
            // SaveChanges fails.
            var record = new PATIENT { PATIENT_ID = patientIDGenerator.GetNextPatientIDFromGenerator() };
            CopyFields(patient, record);
            superplus.PATIENTS.Add(record);
            superplus.SaveChanges();
            return record.PATIENT_ID;
        }

        /// <summary>
        /// The patient's ongoing recalls, the earliest due first.
        /// </summary>
        public List<Recall> GetRecallsForPatient(int patientId, int? offset, int limit)
        {
            // Only recalls with ON_GOING "Y" are returned. RECALL_ID breaks ties between equal
            // maturity dates, so paging by offset and limit stays stable; a null offset starts at
            // the first recall.
            return superplus.RECALLS
                .Where(r => r.PATIENT_ID == patientId && r.ON_GOING == "Y")
                .OrderBy(r => r.MATURITY_DATE)
                .ThenBy(r => r.RECALL_ID)
                .Skip(offset ?? 0)
                .Take(limit)
                .Select(r => new Recall
                {
                    Id = r.RECALL_ID,
                    PatientId = r.PATIENT_ID,
                    ClinicCode = r.CLINIC_CODE,
                    DoctorCode = r.DOCTOR_CODE,
                    CreationDate = r.CREATION_DATE,
                    MaturityDate = r.MATURITY_DATE,
                    RecallTypeId = r.RECALL_TYPE_ID,
                    RecallType = r.RECALL_TYPES.RECALL_TYPE_DESCRIPTION,
                    Notes = r.NOTES
                })
                .ToList();
        }

        /// <summary>
        /// The patients whose text fields start with, and other fields equal, every field given in the search
        /// (age and preferred contact aside).
        /// </summary>
        public List<RenmeraPatient> SearchPatients(RenmeraPatient search)
        {
            // Starts from the whole table, so a search with no Id and no field set returns every
            // patient.
            IQueryable<PATIENT> patients = superplus.PATIENTS;
            if (search.Id != null)
            {
                patients = patients.Where(p => p.PATIENT_ID == search.Id);
            }

            var item = Expression.Parameter(typeof(PATIENT), "p");
            // Age is left out of the search. Id is not in CFields, which is why it is handled
            // separately above.
            foreach (var (field, column) in CFields.Where(f => f.Field != "Age"))
            {
                // Reflection reads the search value; a null property adds no filter.
                object value = typeof(RenmeraPatient).GetProperty(field).GetValue(search);
                if (value != null)
                {
                    var property = Expression.Property(item, column);
                    // A string becomes "column not null and column starts with value", so
                    // FamilyName "Sm" matches "Smith". Any other value must equal the column, with
                    // its constant typed as the column so that it can meet a nullable column of
                    // the same base type.
                    Expression match = value is string
                        ? Expression.AndAlso(Expression.NotEqual(property, Expression.Constant(null)),
                            Expression.Call(property, typeof(string).GetMethod("StartsWith", new[] { typeof(string) }), Expression.Constant(value)))
                        : Expression.Equal(property, Expression.Constant(value, property.Type));
                    // Each Where narrows the query further, so all given fields must match
                    // together.
                    patients = patients.Where(Expression.Lambda<Func<PATIENT, bool>>(match, item));
                }
            }

            // Sorting runs in the database. The rows are then loaded and mapped in memory, since
            // LINQ to Entities can't translate the reflection in ToRenmeraPatient.
            return patients
                .OrderBy(p => p.FAMILY_NAME)
                .ThenBy(p => p.GIVEN_NAME)
                .ToList()
                .Select(ToRenmeraPatient)
                .ToList();
        }

        public string GetWhereFilterClause(List<string> conditions)
        {
            return JoinConditions(conditions);
        }

        /// <summary>
        /// Joins conditions into the text that follows the WHERE of DistinctPatients: "AND (condition) " a line.
        /// </summary>
        public static string JoinConditions(List<string> conditions)
        {
            // Each condition is wrapped in parentheses and prefixed with AND, one per line: ["A =
            // 1", "B = 2"] gives "AND (A = 1) \r\nAND (B = 2) ". An empty list gives an empty
            // string, leaving only PATIENT_ID > 0 in the WHERE.
            return string.Join("\r\n", conditions.Select(c => "AND (" + c + ") "));
        }

        /// <summary>
        /// A page of the patients that the filter (Firebird SQL starting with AND) lets through, ordered by name.
        /// </summary>
        public List<RenmeraPatient> DistinctPatients(string filter, List<FbParameter> parameters, int? from, int take)
        {
            // Aliases each column to its RenmeraPatient property name, such as "EHEALTHID as Ihi",
            // so the raw rows line up with RenmeraPatient by name. PATIENT_ID is aliased to Id in
            // the query text.
            string columns = string.Join(", ", CFields.Select(f => f.Column + " as " + f.Field));
            // take fills FIRST and from fills SKIP, so take 20 with from null gives FIRST 20 SKIP
            // 0. PreferredContact is not selected, so it stays unset.
            string sql = string.Format(CDistinctPatientsQuery, take, from ?? 0, columns, filter);
            return rawSql.SqlQuery<RenmeraPatient>(sql, parameters.ToArray());
        }

        private static RenmeraPatient ToRenmeraPatient(PATIENT patient)
        {
            // PreferredContact comes from the related contact-method record and is null when there
            // is none.
            var result = new RenmeraPatient
            {
                Id = patient.PATIENT_ID,
                PreferredContact = patient.LUCONTACTMETHOD?.DESCRIPTION
            };
            // Every CFields name must exist on both types with assignable types: GetProperty
            // returns null for a missing name, and SetValue throws on a type mismatch.
            foreach (var (field, column) in CFields)
            {
                typeof(RenmeraPatient).GetProperty(field).SetValue(result, typeof(PATIENT).GetProperty(column).GetValue(patient));
            }
            return result;
        }

        private static void CopyFields(RenmeraPatient patient, PATIENT record)
        {
            // The reverse of ToRenmeraPatient's loop: it writes every CFields property, nulls
            // included, onto the entity. Nothing is saved here.
            foreach (var (field, column) in CFields)
            {
                typeof(PATIENT).GetProperty(column).SetValue(record, typeof(RenmeraPatient).GetProperty(field).GetValue(patient));
            }
        }
    }
}
