/*
 * Tests PatientQuery against an in-memory Entity Framework 6 context built with
 * EntityFrameworkMock, so every query, update and insert runs over fixed arrays instead of a
 * database. The constructor builds patient, clinic, file-number, contact-method and recall rows,
 * binds each array to a DbSet property of the mocked SuperplusDB, and creates Moq mocks for the
 * logger, patient ID generator and raw SQL runner. Each test then builds its own PatientQuery from
 * these four objects, calls one method and asserts either the mapped RenmeraPatient or Recall
 * values or the PATIENT rows read back through the same context. xUnit creates a new instance of
 * the class for each test, so rows changed by the update and insert tests do not carry into other
 * tests.
 */
using EF6Model.Superplus;
using EntityFrameworkMock;
using Microsoft.Extensions.Logging;
using Moq;
using System;
using System.Data.Entity;
using System.Linq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Superplus
{
    public class PatientQueryTests
    {
        /// <summary>
        /// These are the collaborators PatientQuery receives alongside the context. Every test
        /// passes them in the order context, ID generator, logger, raw SQL runner, which differs
        /// from the field order here.
        /// </summary>
        readonly Mock<ILogger<PatientQuery>> mockLogger;
        readonly Mock<IPatientIDGenerator> mockPatientIDGen;
        readonly Mock<IRawSqlRunner<SuperplusDB>> mockRawSql;

        /// <summary>
        /// These are the source rows for the mocked sets. The assertions in the tests are written
        /// against their exact values, so changing a value here means changing the matching
        /// assertions.
        /// </summary>
        readonly PATIENT[] patient;
        readonly CLINIC[] clinic;
        readonly LUCONTACTMETHOD[] contactMethod;
        readonly PATIENT_FILE_NUMBERS[] fileNumbers;
        readonly RECALL[] recalls;

        /// <summary>
        /// The tests read data back through mockContext.Object.PATIENTS and count SaveChanges calls
        /// on mockContext.
        /// </summary>
        readonly DbContextMock<SuperplusDB> mockContext;
        readonly DbSetMock<PATIENT> patientMock;
        readonly DbSetMock<CLINIC> clinicMock;
        readonly DbSetMock<LUCONTACTMETHOD> contactMock;
        readonly DbSetMock<PATIENT_FILE_NUMBERS> fileNumMock;
        readonly DbSetMock<RECALL> recallMock;


        /// <summary>
        /// This runs before every test because xUnit constructs the class once per test. Each test
        /// therefore starts with exactly these rows and unconfigured mocks, whatever an earlier
        /// test changed.
        /// </summary>
        public PatientQueryTests()
        {
            // There are two patients. Patient 11421 is fully populated. Patient 6789 has only
            // names, a contact method and empty phone strings, and its family name 'Patient2' lets
            // a search on 'Patient' match both rows.
            this.patient = new PATIENT[]
            {
                new PATIENT()
                {
                    // Every mapped column holds a distinct marker value, so the field-by-field
                    // assertions catch a column mapped to the wrong property. The LUCONTACTMETHOD
                    // navigation is set directly to 'Mobile', and that is the preferred contact
                    // the get and search tests expect. The contact-method set holds 'Test Method'
                    // instead.
                    PATIENT_ID = 11421,
                    EHEALTHID = "123456",
                    EHEALTHID_RECORD_STATUS = 5,
                    EHEALTHID_NUMBER_STATUS = 6,
                    MEDICARE_NUMBER = "MedicareNum",
                    MEDICARE_NUMBER_EXPIRY = new DateTime(2020, 10, 11),
                    PATIENT_HEALTH_CARE_CARD = "HCC",
                    PATIENT_HLTH_CARE_CARD_EX_DATE = new DateTime(2020, 6, 1),
                    VETERAN_AFFAIRS_NUMBER = "DVANum",
                    VETERAN_FILE_NUMBER_EXPIRY_DATE = new DateTime(2020, 1, 1),
                    GENDER = "M",
                    GIVEN_NAME = "Test",
                    FAMILY_NAME = "Patient",
                    TITLE = "Mr",
                    INITIAL = "A",
                    POPULAR_NAME = "Popular",
                    DATE_OF_BIRTH = new DateTime(1976, 7, 23),
                    AGE = 43,
                    ATSI = "Atsi",
                    EMAIL_ADDRESS = "test@test.com",
                    HOME_PHONE = "Home Phone",
                    WORK_PHONE = "Work Phone",
                    MOBILE_PHONE = "Mobile Phone",
                    LUCONTACTMETHOD = new LUCONTACTMETHOD()
                    {
                        DESCRIPTION = "Mobile",
                    },
                    HOME_ADDRESS_LINE_1 = "Home1",
                    HOME_ADDRESS_LINE_2 = "Home2",
                    HOME_POSTCODE = "HomePC",
                    HOME_SUBURB_TOWN = "HomeSuburb",
                    MAILING_ADDRESS_LINE_1 = "Mail1",
                    MAILING_ADDRESS_LINE_2 = "Mail2",
                    MAILING_POSTCODE = "MailPC",
                    MAILING_SUBURB_TOWN = "MailSuburb",
                    STATUS_CODE = "CU",
                    EMERG_CONTACT_NAME = "Emergency Contact",
                    EMERG_CONTACT_HOME_PHONE = "EmergeHome",
                    EMERG_CONTACT_MOBILE_PHONE = "EmergeMobile",
                    EMERG_CONTACT_WORK_PHONE = "EmergeWork",
                    NOK_NAME = "Next of Kin",
                    NOK_RELATIONSHIP = "NOK Relationship",
                    NOK_HOME_PHONE = "NokHome",
                    NOK_MOBILE_PHONE = "NokMobile",
                    NOK_WORK_PHONE = "NokWork",
                },
                new PATIENT()
                {
                    PATIENT_ID = 6789,
                    GIVEN_NAME = "Test2",
                    FAMILY_NAME = "Patient2",
                    LUCONTACTMETHOD = new LUCONTACTMETHOD()
                    {
                        DESCRIPTION = "Mobile",
                    },
                    HOME_PHONE = "",
                    WORK_PHONE = "",
                    MOBILE_PHONE = "",
                }
            };

            // The single clinic, 'MED', points at contact method 3 through
            // DEFAULTPREFERREDCONTACTMETHOD. SetPreferredContactTestFromBranch depends on this
            // link.
            this.clinic = new CLINIC[]
            {
                new CLINIC()
                {
                    CLINIC_CODE = "MED",
                    DEFAULTPREFERREDCONTACTMETHOD = 3,
                }
            };

            // This row ties patient 11421 to clinic 'MED'. It is the first step in the chain
            // patient, file number, clinic, contact method that leads to a clinic default.
            this.fileNumbers = new PATIENT_FILE_NUMBERS[]
            {
                new PATIENT_FILE_NUMBERS()
                {
                    PATIENT_ID = 11421,
                    FILE_NUMBER = "TestFN",
                    CLINIC_CODE = "MED",
                }
            };

            // ID 3 matches the clinic default. Its description 'Test Method' differs from the
            // 'Mobile' navigation on the patient, so a result shows which of the two sources
            // supplied the preferred contact.
            this.contactMethod = new LUCONTACTMETHOD[]
            {
                new LUCONTACTMETHOD()
                {
                    ID = 3,
                    DESCRIPTION = "Test Method",
                }
            };

            // Recalls 1 to 3 belong to patient 11421 and recall 4 to patient 11500, so a lookup
            // for 11421 cannot include row 4. Rows 1 and 3 have ON_GOING 'Y' and row 2 has 'N'.
            // The tests expect two rows back for 11421, which matches the count of 'Y' rows. The
            // clinic and doctor codes keep a trailing space, and the field test expects them back
            // with that space.
            this.recalls = new RECALL[]
            {
                new RECALL()
                {
                    // RECALL_TYPES is set as a navigation next to RECALL_TYPE_ID. The field test
                    // expects its description, 'Recall1', as Recall.RecallType and the ID, 7, as
                    // RecallTypeId.
                    RECALL_ID = 1,
                    PATIENT_ID = 11421,
                    CLINIC_CODE = "M1 ",
                    DOCTOR_CODE = "PD ",
                    CREATION_DATE = new DateTime(2018, 11, 10),
                    MATURITY_DATE = new DateTime(2019, 6, 1),
                    RECALL_TYPE_ID = 7,
                    RECALL_TYPES = new RECALL_TYPES()
                    {
                        RECALL_TYPE_ID = 7,
                        RECALL_TYPE_DESCRIPTION = "Recall1"
                    },
                    NOTES = "Recall 1 Notes",
                    ON_GOING = "Y",
                },
                new RECALL()
                {
                    RECALL_ID = 2,
                    PATIENT_ID = 11421,
                    CLINIC_CODE = "M1 ",
                    DOCTOR_CODE = "PD ",
                    CREATION_DATE = new DateTime(2018, 11, 10),
                    MATURITY_DATE = new DateTime(2019, 6, 1),
                    RECALL_TYPE_ID = 8,
                    RECALL_TYPES = new RECALL_TYPES()
                    {
                        RECALL_TYPE_ID = 8,
                        RECALL_TYPE_DESCRIPTION = "Recall2"
                    },
                    NOTES = "Recall 1 Notes",
                    ON_GOING = "N",
                },
                new RECALL()
                {
                    RECALL_ID = 3,
                    PATIENT_ID = 11421,
                    CLINIC_CODE = "M1 ",
                    DOCTOR_CODE = "PD ",
                    CREATION_DATE = new DateTime(2018, 11, 10),
                    MATURITY_DATE = new DateTime(2019, 6, 1),
                    RECALL_TYPE_ID = 9,
                    RECALL_TYPES = new RECALL_TYPES()
                    {
                        RECALL_TYPE_ID = 9,
                        RECALL_TYPE_DESCRIPTION = "Recall3"
                    },
                    NOTES = "Recall 1 Notes",
                    ON_GOING = "Y",
                },
                new RECALL()
                {
                    RECALL_ID = 4,
                    PATIENT_ID = 11500,
                    CLINIC_CODE = "M1 ",
                    DOCTOR_CODE = "PD ",
                    CREATION_DATE = new DateTime(2018, 11, 10),
                    MATURITY_DATE = new DateTime(2019, 6, 1),
                    RECALL_TYPE_ID = 9,
                    RECALL_TYPES = new RECALL_TYPES()
                    {
                        RECALL_TYPE_ID = 9,
                        RECALL_TYPE_DESCRIPTION = "Recall3"
                    },
                    NOTES = "Recall 1 Notes",
                    ON_GOING = "Y",
                },
            };

            // The string is only passed as a constructor argument to the mocked context. Each set
            // the tests use is bound to an array below, so queries read those arrays.
            this.mockContext = new DbContextMock<SuperplusDB>("fake connection string");

            // Each call binds one context property to its array. The property expression decides
            // which set PatientQuery sees when it reads that table through mockContext.Object.
            this.patientMock = mockContext.CreateDbSetMock(x => x.PATIENTS, patient);
            this.fileNumMock = mockContext.CreateDbSetMock(x => x.PATIENT_FILE_NUMBERS, fileNumbers);
            this.clinicMock = mockContext.CreateDbSetMock(x => x.CLINICS, clinic);
            this.contactMock = mockContext.CreateDbSetMock(x => x.LUCONTACTMETHOD, contactMethod);
            this.recallMock = mockContext.CreateDbSetMock(x => x.RECALLS, recalls);

            // None of these mocks gets a setup here, so Moq's default loose behaviour returns
            // default values for any member called on them. The ID generator is configured only
            // inside InsertPatientTestFields.
            mockLogger = new Mock<ILogger<PatientQuery>>();
            mockPatientIDGen = new Mock<IPatientIDGenerator>();

            mockRawSql = new Mock<IRawSqlRunner<SuperplusDB>>();
        }

        /// <summary>
        /// 11421 is the first fixture patient, so the ID check is expected to find it and return
        /// true.
        /// </summary>
        [Fact]
        public void IsValidPatientIDTestValid()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            bool test = assist.IsValidPatientID(11421);

            Assert.True(test);
        }

        /// <summary>
        /// 114211231 matches no fixture row, so the check is expected to return false rather than
        /// throw.
        /// </summary>
        [Fact]
        public void IsValidPatientIDTestInvalid()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            bool test = assist.IsValidPatientID(114211231);

            Assert.False(test);
        }

        /// <summary>
        /// This maps the fully populated patient 11421 and compares each RenmeraPatient property
        /// with its source column. For example, EHEALTHID becomes Ihi, VETERAN_AFFAIRS_NUMBER
        /// becomes DvaNumber, ATSI becomes AtsiStatus and NOK_NAME becomes NextOfKin.
        /// </summary>
        [Fact]
        public void GetPatientFromIDTestFields()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetPatientFromID(11421);

            // If NotNull failed, the member accesses below would throw a NullReferenceException
            // instead of giving a clear failure.
            Assert.NotNull(test);
            Assert.Equal(11421, test.Id);
            Assert.Equal("123456", test.Ihi);
            Assert.Equal(5, test.IhiRecordStatus);
            Assert.Equal(6, test.IhiNumberStatus);
            Assert.Equal("MedicareNum", test.MedicareNumber);
            Assert.Equal(new DateTime(2020, 10, 11), test.MedicareNumberExpiry);
            Assert.Equal("HCC", test.HealthCareCard);
            Assert.Equal(new DateTime(2020, 6, 1), test.HealthCareCardExpiry);
            Assert.Equal("DVANum", test.DvaNumber);
            Assert.Equal(new DateTime(2020, 1, 1), test.DvaNumberExpiry);
            Assert.Equal("M", test.Gender);
            Assert.Equal("Test", test.GivenName);
            Assert.Equal("Patient", test.FamilyName);
            Assert.Equal("Mr", test.Title);
            Assert.Equal("A", test.Initial);
            Assert.Equal("Popular", test.PopularName);
            Assert.Equal(new DateTime(1976, 7, 23), test.BirthDate);
            Assert.Equal(43, test.Age);
            Assert.Equal("Atsi", test.AtsiStatus);
            Assert.Equal("test@test.com", test.Email);
            Assert.Equal("Home Phone", test.HomePhone);
            Assert.Equal("Work Phone", test.WorkPhone);
            Assert.Equal("Mobile Phone", test.MobilePhone);
            // 'Mobile' comes from the patient's own LUCONTACTMETHOD navigation. The clinic-default
            // chain would give 'Test Method', so this value shows that the per-patient method is
            // expected when one is present.
            Assert.Equal("Mobile", test.PreferredContact);
            Assert.Equal("Home1", test.HomeAddressLine1);
            Assert.Equal("Home2", test.HomeAddressLine2);
            Assert.Equal("HomePC", test.HomePostcode);
            Assert.Equal("HomeSuburb", test.HomeSuburb);
            Assert.Equal("Mail1", test.MailingAddressLine1);
            Assert.Equal("Mail2", test.MailingAddressLine2);
            Assert.Equal("MailPC", test.MailingPostcode);
            Assert.Equal("MailSuburb", test.MailingSuburb);
            Assert.Equal("CU", test.StatusCode);
            Assert.Equal("Emergency Contact", test.EmergencyContactName);
            Assert.Equal("EmergeHome", test.EmergencyContactHomePhone);
            Assert.Equal("EmergeMobile", test.EmergencyContactMobilePhone);
            Assert.Equal("EmergeWork", test.EmergencyContactWorkPhone);
            Assert.Equal("Next of Kin", test.NextOfKin);
            Assert.Equal("NOK Relationship", test.NextOfKinRelationship);
            Assert.Equal("NokHome", test.NextOfKinHomePhone);
            Assert.Equal("NokMobile", test.NextOfKinMobilePhone);
            Assert.Equal("NokWork", test.NextOfKinWorkPhone);
        }

        /// <summary>
        /// An unknown ID is expected to give null, not an exception or an empty patient object.
        /// </summary>
        [Fact]
        public void GetPatientFromIDTestNoID()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetPatientFromID(11421511);

            Assert.Null(test);
        }

        /// <summary>
        /// Patient 123 has no patient, file-number or clinic row, and its preference is already
        /// 'Home'. The test expects a non-blank preference to stay unchanged even though no
        /// fallback data exists for this ID.
        /// </summary>
        [Fact]
        public void SetPreferredContactTestPerPatient()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);
            RenmeraPatient test = new RenmeraPatient()
            {
                Id = 123,
                PreferredContact = "Home",
            };

            assist.SetPreferredContact(test);

            Assert.Equal("Home", test.PreferredContact);
        }

        /// <summary>
        /// A single space counts as unset here. The only fixture path to 'Test Method' runs from
        /// patient 11421 to its file-number row with clinic 'MED', to that clinic's default method
        /// 3, to contact method 3. So the value is expected to come from the clinic default when
        /// the given preference is blank.
        /// </summary>
        [Fact]
        public void SetPreferredContactTestFromBranch()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);
            RenmeraPatient test = new RenmeraPatient()
            {
                Id = 11421,
                PreferredContact = " ",
            };

            assist.SetPreferredContact(test);

            Assert.Equal("Test Method", test.PreferredContact);
        }

        /// <summary>
        /// The test asserts only identity, names, gender, birth date, age, the home address and the
        /// home and mobile phones. Those are the fields checked on the history result.
        /// </summary>
        [Fact]
        public void GetPatientHistoryFromIDTestFields()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetPatientHistoryFromID(11421);

            Assert.NotNull(test);
            Assert.Equal(11421, test.PatientID);
            Assert.Equal("Patient", test.FamilyName);
            Assert.Equal("Test", test.GivenName);
            Assert.Equal("M", test.Gender);
            Assert.Equal(new DateTime(1976, 7, 23), test.BirthDate);
            Assert.Equal(43, test.Age);
            Assert.Equal("Home1", test.HomeAddressLine1);
            Assert.Equal("Home2", test.HomeAddressLine2);
            Assert.Equal("HomePC", test.HomePostcode);
            Assert.Equal("HomeSuburb", test.HomeSuburb);
            Assert.Equal("Home Phone", test.HomePhone);
            Assert.Equal("Mobile Phone", test.MobilePhone);
        }

        /// <summary>
        /// This is the same null-on-missing expectation as GetPatientFromID, using an ID that no
        /// fixture patient has.
        /// </summary>
        [Fact]
        public void GetPatientHistoryFromIDTestNoMatch()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetPatientHistoryFromID(11421511);

            Assert.Null(test);
        }

        /// <summary>
        /// Every incoming value differs from the stored row, either by a trailing '1' or by a
        /// changed number or date. Each assertion therefore proves that its column was overwritten
        /// and not left at its old value. The RenmeraPatient carries no Id.
        /// </summary>
        [Fact]
        public void UpdatePatientWithIDTestFields()
        {
            RenmeraPatient patient = new RenmeraPatient()
            {
                Ihi = "1234561",
                IhiRecordStatus = 51,
                IhiNumberStatus = 61,
                MedicareNumber = "MedicareNum1",
                MedicareNumberExpiry = new DateTime(2021, 10, 11),
                HealthCareCard = "HCC1",
                HealthCareCardExpiry = new DateTime(2021, 6, 1),
                DvaNumber = "DVANum1",
                DvaNumberExpiry = new DateTime(2021, 1, 1),
                Gender = "F",
                GivenName = "Test1",
                FamilyName = "Patient1",
                Title = "Mr1",
                Initial = "1",
                PopularName = "Popular1",
                BirthDate = new DateTime(1971, 7, 23),
                Age = 51,
                AtsiStatus = "Atsi1",
                Email = "test@test.com1",
                HomePhone = "Home Phone1",
                WorkPhone = "Work Phone1",
                MobilePhone = "Mobile Phone1",
                HomeAddressLine1 = "Home11",
                HomeAddressLine2 = "Home21",
                HomePostcode = "HomePC1",
                HomeSuburb = "HomeSuburb1",
                MailingAddressLine1 = "Mail11",
                MailingAddressLine2 = "Mail21",
                MailingPostcode = "MailPC1",
                MailingSuburb = "MailSuburb1",
                StatusCode = "C1",
                EmergencyContactName = "Emergency Contact1",
                EmergencyContactHomePhone = "EmergeHome1",
                EmergencyContactMobilePhone = "EmergeMobile1",
                EmergencyContactWorkPhone = "EmergeWork1",
                NextOfKin = "Next of Kin1",
                NextOfKinRelationship = "NOK Relationship1",
                NextOfKinHomePhone = "NokHome1",
                NextOfKinMobilePhone = "NokMobile1",
                NextOfKinWorkPhone = "NokWork1",
            };

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            // Only the first argument selects the row to change, because the object passed in has
            // no Id of its own.
            assist.UpdatePatientWithID(11421, patient);

            // Exactly one SaveChanges call is expected, so both no call and a second call fail the
            // test. Single then throws if 11421 is missing or duplicated after the update.
            mockContext.Verify(x => x.SaveChanges(), Times.Once());
            var test = mockContext.Object.PATIENTS.Where(p => p.PATIENT_ID == 11421).Single();
            
            Assert.NotNull(test);
            Assert.Equal(11421, test.PATIENT_ID);
            Assert.Equal("1234561", test.EHEALTHID);
            Assert.Equal(51, test.EHEALTHID_RECORD_STATUS);
            Assert.Equal(61, test.EHEALTHID_NUMBER_STATUS);
            Assert.Equal("MedicareNum1", test.MEDICARE_NUMBER);
            Assert.Equal(new DateTime(2021, 10, 11), test.MEDICARE_NUMBER_EXPIRY);
            Assert.Equal("HCC1", test.PATIENT_HEALTH_CARE_CARD);
            Assert.Equal(new DateTime(2021, 6, 1), test.PATIENT_HLTH_CARE_CARD_EX_DATE);
            Assert.Equal("DVANum1", test.VETERAN_AFFAIRS_NUMBER);
            Assert.Equal(new DateTime(2021, 1, 1), test.VETERAN_FILE_NUMBER_EXPIRY_DATE);
            Assert.Equal("F", test.GENDER);
            Assert.Equal("Test1", test.GIVEN_NAME);
            Assert.Equal("Patient1", test.FAMILY_NAME);
            Assert.Equal("Mr1", test.TITLE);
            Assert.Equal("1", test.INITIAL);
            Assert.Equal("Popular1", test.POPULAR_NAME);
            Assert.Equal(new DateTime(1971, 7, 23), test.DATE_OF_BIRTH);
            Assert.Equal(51, test.AGE);
            Assert.Equal("Atsi1", test.ATSI);
            Assert.Equal("test@test.com1", test.EMAIL_ADDRESS);
            Assert.Equal("Home Phone1", test.HOME_PHONE);
            Assert.Equal("Work Phone1", test.WORK_PHONE);
            Assert.Equal("Mobile Phone1", test.MOBILE_PHONE);
            Assert.Equal("Home11", test.HOME_ADDRESS_LINE_1);
            Assert.Equal("Home21", test.HOME_ADDRESS_LINE_2);
            Assert.Equal("HomePC1", test.HOME_POSTCODE);
            Assert.Equal("HomeSuburb1", test.HOME_SUBURB_TOWN);
            Assert.Equal("Mail11", test.MAILING_ADDRESS_LINE_1);
            Assert.Equal("Mail21", test.MAILING_ADDRESS_LINE_2);
            Assert.Equal("MailPC1", test.MAILING_POSTCODE);
            Assert.Equal("MailSuburb1", test.MAILING_SUBURB_TOWN);
            Assert.Equal("C1", test.STATUS_CODE);
            Assert.Equal("Emergency Contact1", test.EMERG_CONTACT_NAME);
            Assert.Equal("EmergeHome1", test.EMERG_CONTACT_HOME_PHONE);
            Assert.Equal("EmergeMobile1", test.EMERG_CONTACT_MOBILE_PHONE);
            Assert.Equal("EmergeWork1", test.EMERG_CONTACT_WORK_PHONE);
            Assert.Equal("Next of Kin1", test.NOK_NAME);
            Assert.Equal("NOK Relationship1", test.NOK_RELATIONSHIP);
            Assert.Equal("NokHome1", test.NOK_HOME_PHONE);
            Assert.Equal("NokMobile1", test.NOK_MOBILE_PHONE);
            Assert.Equal("NokWork1", test.NOK_WORK_PHONE);
        }

        /// <summary>
        /// ID 114 matches no patient. The update is expected to skip saving and leave patient
        /// 11421's IHI at its original '123456'.
        /// </summary>
        [Fact]
        public void UpdatePatientWithIDTestNoMatch()
        {
            RenmeraPatient patient = new RenmeraPatient()
            {
                Ihi = "1234561"
            };

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            assist.UpdatePatientWithID(114, patient);

            // Times.Never fails the test if the no-match path calls SaveChanges even once.
            mockContext.Verify(x => x.SaveChanges(), Times.Never());
            var test = mockContext.Object.PATIENTS.Where(p => p.PATIENT_ID == 11421).Single();
            
            Assert.NotNull(test);
            Assert.Equal(11421, test.PATIENT_ID);
            Assert.Equal("123456", test.EHEALTHID);
        }

        /// <summary>
        /// The new row is expected to take its ID from the generator and not from the
        /// RenmeraPatient, which has no Id set. Otherwise the input is the same as in the update
        /// test, so the same assertions apply to the inserted row.
        /// </summary>
        [Fact]
        public void InsertPatientTestFields()
        {
            RenmeraPatient patient = new RenmeraPatient()
            {
                Ihi = "1234561",
                IhiRecordStatus = 51,
                IhiNumberStatus = 61,
                MedicareNumber = "MedicareNum1",
                MedicareNumberExpiry = new DateTime(2021, 10, 11),
                HealthCareCard = "HCC1",
                HealthCareCardExpiry = new DateTime(2021, 6, 1),
                DvaNumber = "DVANum1",
                DvaNumberExpiry = new DateTime(2021, 1, 1),
                Gender = "F",
                GivenName = "Test1",
                FamilyName = "Patient1",
                Title = "Mr1",
                Initial = "1",
                PopularName = "Popular1",
                BirthDate = new DateTime(1971, 7, 23),
                Age = 51,
                AtsiStatus = "Atsi1",
                Email = "test@test.com1",
                HomePhone = "Home Phone1",
                WorkPhone = "Work Phone1",
                MobilePhone = "Mobile Phone1",
                HomeAddressLine1 = "Home11",
                HomeAddressLine2 = "Home21",
                HomePostcode = "HomePC1",
                HomeSuburb = "HomeSuburb1",
                MailingAddressLine1 = "Mail11",
                MailingAddressLine2 = "Mail21",
                MailingPostcode = "MailPC1",
                MailingSuburb = "MailSuburb1",
                StatusCode = "C1",
                EmergencyContactName = "Emergency Contact1",
                EmergencyContactHomePhone = "EmergeHome1",
                EmergencyContactMobilePhone = "EmergeMobile1",
                EmergencyContactWorkPhone = "EmergeWork1",
                NextOfKin = "Next of Kin1",
                NextOfKinRelationship = "NOK Relationship1",
                NextOfKinHomePhone = "NokHome1",
                NextOfKinMobilePhone = "NokMobile1",
                NextOfKinWorkPhone = "NokWork1",
            };

            // This setup must come before InsertPatient runs. Without it the loose mock would
            // return its default value, and the lookup for 11422 below would find no row.
            mockPatientIDGen.Setup(x => x.GetNextPatientIDFromGenerator()).Returns(11422);

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            assist.InsertPatient(patient);
            // Single fails if the insert produced no row with the generated ID 11422, or more than
            // one.
            var test = mockContext.Object.PATIENTS.Where(p => p.PATIENT_ID == 11422).Single();
            
            Assert.NotNull(test);
            Assert.Equal(11422, test.PATIENT_ID);
            Assert.Equal("1234561", test.EHEALTHID);
            Assert.Equal(51, test.EHEALTHID_RECORD_STATUS);
            Assert.Equal(61, test.EHEALTHID_NUMBER_STATUS);
            Assert.Equal("MedicareNum1", test.MEDICARE_NUMBER);
            Assert.Equal(new DateTime(2021, 10, 11), test.MEDICARE_NUMBER_EXPIRY);
            Assert.Equal("HCC1", test.PATIENT_HEALTH_CARE_CARD);
            Assert.Equal(new DateTime(2021, 6, 1), test.PATIENT_HLTH_CARE_CARD_EX_DATE);
            Assert.Equal("DVANum1", test.VETERAN_AFFAIRS_NUMBER);
            Assert.Equal(new DateTime(2021, 1, 1), test.VETERAN_FILE_NUMBER_EXPIRY_DATE);
            Assert.Equal("F", test.GENDER);
            Assert.Equal("Test1", test.GIVEN_NAME);
            Assert.Equal("Patient1", test.FAMILY_NAME);
            Assert.Equal("Mr1", test.TITLE);
            Assert.Equal("1", test.INITIAL);
            Assert.Equal("Popular1", test.POPULAR_NAME);
            Assert.Equal(new DateTime(1971, 7, 23), test.DATE_OF_BIRTH);
            Assert.Equal(51, test.AGE);
            Assert.Equal("Atsi1", test.ATSI);
            Assert.Equal("test@test.com1", test.EMAIL_ADDRESS);
            Assert.Equal("Home Phone1", test.HOME_PHONE);
            Assert.Equal("Work Phone1", test.WORK_PHONE);
            Assert.Equal("Mobile Phone1", test.MOBILE_PHONE);
            Assert.Equal("Home11", test.HOME_ADDRESS_LINE_1);
            Assert.Equal("Home21", test.HOME_ADDRESS_LINE_2);
            Assert.Equal("HomePC1", test.HOME_POSTCODE);
            Assert.Equal("HomeSuburb1", test.HOME_SUBURB_TOWN);
            Assert.Equal("Mail11", test.MAILING_ADDRESS_LINE_1);
            Assert.Equal("Mail21", test.MAILING_ADDRESS_LINE_2);
            Assert.Equal("MailPC1", test.MAILING_POSTCODE);
            Assert.Equal("MailSuburb1", test.MAILING_SUBURB_TOWN);
            Assert.Equal("C1", test.STATUS_CODE);
            Assert.Equal("Emergency Contact1", test.EMERG_CONTACT_NAME);
            Assert.Equal("EmergeHome1", test.EMERG_CONTACT_HOME_PHONE);
            Assert.Equal("EmergeMobile1", test.EMERG_CONTACT_MOBILE_PHONE);
            Assert.Equal("EmergeWork1", test.EMERG_CONTACT_WORK_PHONE);
            Assert.Equal("Next of Kin1", test.NOK_NAME);
            Assert.Equal("NOK Relationship1", test.NOK_RELATIONSHIP);
            Assert.Equal("NokHome1", test.NOK_HOME_PHONE);
            Assert.Equal("NokMobile1", test.NOK_MOBILE_PHONE);
            Assert.Equal("NokWork1", test.NOK_WORK_PHONE);

            // Reading patient 11421 again checks that the insert added a new row instead of
            // overwriting the existing patient.
            test = mockContext.Object.PATIENTS.Where(p => p.PATIENT_ID == 11421).Single();

            Assert.Equal(11421, test.PATIENT_ID);
            Assert.Equal("123456", test.EHEALTHID);
        }

        /// <summary>
        /// Of the four recall rows, three belong to patient 11421, and two are expected back. The
        /// limit of 5 is above that count, so it does not trim the result here.
        /// </summary>
        [Fact]
        public void GetRecallsForPatientTestFields()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetRecallsForPatient(11421, null, 5);

            Assert.Equal(2, test.Count());

            // Index 0 is expected to be recall 1, so the first returned row is the lowest-numbered
            // of the two. Its RecallType text comes from the RECALL_TYPES navigation and its codes
            // keep their trailing space.
            Recall result = test[0];
            Assert.Equal(1, result.Id);
            Assert.Equal(11421, result.PatientId);
            Assert.Equal("M1 ", result.ClinicCode);
            Assert.Equal("PD ", result.DoctorCode);
            Assert.Equal(new DateTime(2018, 11, 10), result.CreationDate);
            Assert.Equal(new DateTime(2019, 6, 1), result.MaturityDate);
            Assert.Equal(7, result.RecallTypeId);
            Assert.Equal("Recall1", result.RecallType);
            Assert.Equal("Recall 1 Notes", result.Notes);
        }

        /// <summary>
        /// This is the same patient with a limit of 1. Two rows would otherwise come back, so a
        /// single result shows that the third argument caps the count.
        /// </summary>
        [Fact]
        public void GetRecallsForPatientTestReducedCount()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetRecallsForPatient(11421, null, 1);

            Assert.Single(test);
        }

        /// <summary>
        /// Patient 11422 has no recall rows. The result is expected to be an empty collection,
        /// because Assert.Empty throws on a null argument instead of passing.
        /// </summary>
        [Fact]
        public void GetRecallsForPatientTestNoMatch()
        {
            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.GetRecallsForPatient(11422, null, 1);

            Assert.Empty(test);
        }

        /// <summary>
        /// A search object with only Id set is expected to match patient 11421 alone. That patient
        /// comes back fully mapped, including the 'Mobile' preferred contact from its navigation.
        /// </summary>
        [Fact]
        public void SearchPatientsTestFields()
        {
            RenmeraPatient search = new RenmeraPatient()
            {
                Id = 11421,
            };

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.SearchPatients(search);

            Assert.Single(test);

            var result = test[0];
            Assert.Equal(11421, result.Id);
            Assert.Equal("123456", result.Ihi);
            Assert.Equal(5, result.IhiRecordStatus);
            Assert.Equal(6, result.IhiNumberStatus);
            Assert.Equal("MedicareNum", result.MedicareNumber);
            Assert.Equal(new DateTime(2020, 10, 11), result.MedicareNumberExpiry);
            Assert.Equal("HCC", result.HealthCareCard);
            Assert.Equal(new DateTime(2020, 6, 1), result.HealthCareCardExpiry);
            Assert.Equal("DVANum", result.DvaNumber);
            Assert.Equal(new DateTime(2020, 1, 1), result.DvaNumberExpiry);
            Assert.Equal("M", result.Gender);
            Assert.Equal("Test", result.GivenName);
            Assert.Equal("Patient", result.FamilyName);
            Assert.Equal("Mr", result.Title);
            Assert.Equal("A", result.Initial);
            Assert.Equal("Popular", result.PopularName);
            Assert.Equal(new DateTime(1976, 7, 23), result.BirthDate);
            Assert.Equal(43, result.Age);
            Assert.Equal("Atsi", result.AtsiStatus);
            Assert.Equal("test@test.com", result.Email);
            Assert.Equal("Home Phone", result.HomePhone);
            Assert.Equal("Work Phone", result.WorkPhone);
            Assert.Equal("Mobile Phone", result.MobilePhone);
            Assert.Equal("Mobile", result.PreferredContact);
            Assert.Equal("Home1", result.HomeAddressLine1);
            Assert.Equal("Home2", result.HomeAddressLine2);
            Assert.Equal("HomePC", result.HomePostcode);
            Assert.Equal("HomeSuburb", result.HomeSuburb);
            Assert.Equal("Mail1", result.MailingAddressLine1);
            Assert.Equal("Mail2", result.MailingAddressLine2);
            Assert.Equal("MailPC", result.MailingPostcode);
            Assert.Equal("MailSuburb", result.MailingSuburb);
            Assert.Equal("CU", result.StatusCode);
            Assert.Equal("Emergency Contact", result.EmergencyContactName);
            Assert.Equal("EmergeHome", result.EmergencyContactHomePhone);
            Assert.Equal("EmergeMobile", result.EmergencyContactMobilePhone);
            Assert.Equal("EmergeWork", result.EmergencyContactWorkPhone);
            Assert.Equal("Next of Kin", result.NextOfKin);
            Assert.Equal("NOK Relationship", result.NextOfKinRelationship);
            Assert.Equal("NokHome", result.NextOfKinHomePhone);
            Assert.Equal("NokMobile", result.NextOfKinMobilePhone);
            Assert.Equal("NokWork", result.NextOfKinWorkPhone);
        }

        /// <summary>
        /// Every searchable field is copied from patient 11421 except Age, which is 46 here against
        /// the stored 43. One match is still expected, so Age must not narrow the search.
        /// </summary>
        [Fact]
        public void SearchPatientsAllFields()
        {
            RenmeraPatient search = new RenmeraPatient()
            {
                Ihi = "123456",
                IhiRecordStatus = 5,
                IhiNumberStatus = 6,
                MedicareNumber = "MedicareNum",
                MedicareNumberExpiry = new DateTime(2020, 10, 11),
                HealthCareCard = "HCC",
                HealthCareCardExpiry = new DateTime(2020, 6, 1),
                DvaNumber = "DVANum",
                DvaNumberExpiry = new DateTime(2020, 1, 1),
                Gender = "M",
                GivenName = "Test",
                FamilyName = "Patient",
                Title = "Mr",
                Initial = "A",
                PopularName = "Popular",
                BirthDate = new DateTime(1976, 7, 23),
                Age = 46,
                AtsiStatus = "Atsi",
                Email = "test@test.com",
                HomePhone = "Home Phone",
                WorkPhone = "Work Phone",
                MobilePhone = "Mobile Phone",
                HomeAddressLine1 = "Home1",
                HomeAddressLine2 = "Home2",
                HomePostcode = "HomePC",
                HomeSuburb = "HomeSuburb",
                MailingAddressLine1 = "Mail1",
                MailingAddressLine2 = "Mail2",
                MailingPostcode = "MailPC",
                MailingSuburb = "MailSuburb",
                StatusCode = "CU",
                EmergencyContactName = "Emergency Contact",
                EmergencyContactHomePhone = "EmergeHome",
                EmergencyContactMobilePhone = "EmergeMobile",
                EmergencyContactWorkPhone = "EmergeWork",
                NextOfKin = "Next of Kin",
                NextOfKinRelationship = "NOK Relationship",
                NextOfKinHomePhone = "NokHome",
                NextOfKinMobilePhone = "NokMobile",
                NextOfKinWorkPhone = "NokWork",
            };

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.SearchPatients(search);

            Assert.Single(test);
            // Patient 6789 differs from the search in nearly every field, so a single result with
            // ID 11421 shows that the populated criteria exclude it.
            Assert.Equal(11421, test[0].Id);
        }

        /// <summary>
        /// The family name 'Patient' is expected to match both 'Patient' and 'Patient2', so
        /// family-name matching is not exact equality. The expected order, 11421 then 6789, is not
        /// ascending ID order, which would put 6789 first.
        /// </summary>
        [Fact]
        public void SearchPatients2Results()
        {
            RenmeraPatient search = new RenmeraPatient()
            {
                FamilyName = "Patient",
            };

            PatientQuery assist = new PatientQuery(mockContext.Object, mockPatientIDGen.Object, mockLogger.Object, mockRawSql.Object);

            var test = assist.SearchPatients(search);

            Assert.Equal(2, test.Count);
            Assert.Equal(11421, test[0].Id);
            Assert.Equal(6789, test[1].Id);
        }
    }
}
