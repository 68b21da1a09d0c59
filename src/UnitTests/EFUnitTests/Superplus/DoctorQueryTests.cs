using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using EntityFrameworkMock;
using EF6Model.Superplus;
using RenmeraAPI.Providers.Database;
using Xunit;


namespace UnitTests.EFUnitTests.Superplus
{
    public class DoctorQueryTests
    {
        private readonly TREATING_DOCTORS[] doctors;
        private readonly TREATING_DOCTOR_LOCATIONS[] doctorLocations;
        private readonly PRACTICE[] practice;
        private readonly STAFF[] staff;
        private readonly CLINIC[] clinics;
        private readonly CLINICAL_HIST_GROUP_ITEMS[] groups;
        private readonly DbContextMock<SuperplusDB> mockContext;

        public DoctorQueryTests()
        {
            practice = new PRACTICE[]
            {
                new PRACTICE
                {
                    PRACTICE_NAME = "Test Practice"
                }
            };

            doctors = new TREATING_DOCTORS[]
            {
                new TREATING_DOCTORS
                {
                    DOCTOR_CODE = "TD ",
                    TITLE = "Dr.",
                    GIVEN_NAME = "Test",
                    FAMILY_NAME = "Doctor",
                    HOME_ADDRESS_LINE_1 = "Address Line 1",
                    HOME_ADDRESS_LINE_2 = "Address Line 2",
                    HOME_SUBURB_TOWN = "Melbourne",
                    HOME_POSTCODE = "3000",
                    HOME_PHONE_NUMBER = "1",
                    HOME_FAX_NUMBER = "2",
                    MOBILE_PHONE_NUMBER = "3",
                    DOCTOR_TYPE_DESCRIPTION = "General",
                    COMPANY_NAME = "Company",
                    NAME = "Test Doctor",
                    QUALS = "MBBS, FRACGP",
                    PRESCRIBER_NO = "12345678",
                    EMAIL = "test@test.com",
                    IS_ACTIVE = "Y"
                },
                new TREATING_DOCTORS
                {
                    DOCTOR_CODE = "TD2",
                    TITLE = "Dr.",
                    GIVEN_NAME = "Test",
                    FAMILY_NAME = "Doctor2",
                    HOME_ADDRESS_LINE_1 = "Address Line 1",
                    HOME_ADDRESS_LINE_2 = "Address Line 2",
                    HOME_SUBURB_TOWN = "Melbourne",
                    HOME_POSTCODE = "3000",
                    HOME_PHONE_NUMBER = "1",
                    HOME_FAX_NUMBER = "2",
                    MOBILE_PHONE_NUMBER = "3",
                    DOCTOR_TYPE_DESCRIPTION = "General",
                    COMPANY_NAME = "Company",
                    NAME = "Test Doctor2",
                    QUALS = "MBBS, FRACGP",
                    PRESCRIBER_NO = "12345678",
                    EMAIL = "test@test.com",
                    IS_ACTIVE = "N"
                },
                new TREATING_DOCTORS
                {
                    DOCTOR_CODE = "TD3",
                    TITLE = "Dr.",
                    GIVEN_NAME = "Test",
                    FAMILY_NAME = "DoctorNoProviderNumber",
                    HOME_ADDRESS_LINE_1 = "Address Line 1",
                    HOME_ADDRESS_LINE_2 = "Address Line 2",
                    HOME_SUBURB_TOWN = "Melbourne",
                    HOME_POSTCODE = "3000",
                    HOME_PHONE_NUMBER = "1",
                    HOME_FAX_NUMBER = "2",
                    MOBILE_PHONE_NUMBER = "3",
                    DOCTOR_TYPE_DESCRIPTION = "General",
                    COMPANY_NAME = "Company",
                    NAME = "Test DoctorNoProviderNumber",
                    QUALS = "MBBS, FRACGP",
                    PRESCRIBER_NO = "12345678",
                    EMAIL = "test@test.com",
                    IS_ACTIVE = "Y"
                },
                new TREATING_DOCTORS
                {
                    DOCTOR_CODE = "TD4",
                    TITLE = "Dr.",
                    GIVEN_NAME = "Test",
                    FAMILY_NAME = "DoctorNoProviderNumber",
                    HOME_ADDRESS_LINE_1 = "Address Line 1",
                    HOME_ADDRESS_LINE_2 = "Address Line 2",
                    HOME_SUBURB_TOWN = "Melbourne",
                    HOME_POSTCODE = "3000",
                    HOME_PHONE_NUMBER = "1",
                    HOME_FAX_NUMBER = "2",
                    MOBILE_PHONE_NUMBER = "3",
                    DOCTOR_TYPE_DESCRIPTION = "General",
                    COMPANY_NAME = "Company",
                    NAME = "Test DoctorNoProviderNumber",
                    QUALS = "MBBS, FRACGP",
                    PRESCRIBER_NO = "12345678",
                    EMAIL = "test@test.com",
                    IS_ACTIVE = "Y"
                }
            };

            doctorLocations = new TREATING_DOCTOR_LOCATIONS[]
            {
                new TREATING_DOCTOR_LOCATIONS
                {
                    DOCTOR_CODE = "TD ",
                    CLINIC_CODE = "MED",
                    PROVIDER_NUMBER = "123456A"
                },
                new TREATING_DOCTOR_LOCATIONS
                {
                    DOCTOR_CODE = "TD ",
                    CLINIC_CODE = "ME",
                    PROVIDER_NUMBER = "789012B"
                },
                new TREATING_DOCTOR_LOCATIONS
                {
                    DOCTOR_CODE = "TD2",
                    CLINIC_CODE = "MED",
                    PROVIDER_NUMBER = "654321A"
                },
                new TREATING_DOCTOR_LOCATIONS
                {
                    DOCTOR_CODE = "TD3",
                    CLINIC_CODE = "MED",
                    PROVIDER_NUMBER = null
                },
                new TREATING_DOCTOR_LOCATIONS
                {
                    DOCTOR_CODE = "TD4",
                    CLINIC_CODE = "MED",
                    PROVIDER_NUMBER = ""
                }
            };

            clinics = new CLINIC[]
            {
                new CLINIC
                {
                    CLINIC_CODE = "MED",
                    ISACTIVE = "Y"
                },
                new CLINIC
                {
                    CLINIC_CODE = "ME",
                    ISACTIVE = "N"
                }
            };

            staff = new STAFF[]
            {
                new STAFF
                {
                    STAFF_ID = "PD",
                    USER_NAME = "TESTUSER",
                    DOCTOR_CODE = "PD ",
                    IS_ACTIVE = "Y",
                    CLINICAL_HIST_GROUP_ID = 1141,
                    ROLES = new ROLE[]
                    {
                        new ROLE {ROLE_ID = 1, ROLE_NAME = "ROLE1"},
                        new ROLE {ROLE_ID = 2, ROLE_NAME = "ROLE2"}
                    }
                },
                new STAFF
                {
                    STAFF_ID = "ABC",
                    USER_NAME = "TESTUSER",
                    DOCTOR_CODE = "ABC",
                    IS_ACTIVE = "N" // Inactive user so shouldn't be returned
                },
                new STAFF
                {
                    STAFF_ID = "AN",
                    USER_NAME = "ANOTHER",
                    DOCTOR_CODE = "AN ",
                    IS_ACTIVE = "Y"
                }
            };

            groups = new CLINICAL_HIST_GROUP_ITEMS[]
            {
                new CLINICAL_HIST_GROUP_ITEMS
                {
                    GROUP_ID = 121,
                    SHARED_GROUP_ID = 1141
                },
                new CLINICAL_HIST_GROUP_ITEMS
                {
                    GROUP_ID = 127,
                    SHARED_GROUP_ID = 1141
                }
            };

            mockContext = new DbContextMock<SuperplusDB>("connection");

            mockContext.CreateDbSetMock(db => db.PRACTICE, practice);
            mockContext.CreateDbSetMock(db => db.TREATING_DOCTOR_LOCATIONS, doctorLocations);
            mockContext.CreateDbSetMock(db => db.TREATING_DOCTORS, doctors);
            mockContext.CreateDbSetMock(db => db.STAFF, staff);
            mockContext.CreateDbSetMock(db => db.CLINICS, clinics);
            mockContext.CreateDbSetMock(db => db.CLINICAL_HIST_GROUP_ITEMS, groups);
        }

        [Fact]
        public void GetDashboardTestFields()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var result = query.GetDashboard("TD ");
            Assert.Equal("Test Doctor", result.DoctorName);
            Assert.Equal("TD ", result.DoctorCode);
            Assert.Equal("Test Practice", result.PracticeName);
        }

        [Fact]
        public void GetDashboardTestNoDoctorMatch()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var result = query.GetDashboard("ABC");
            Assert.Null(result);
        }

        [Fact]
        public void GetDashboardTestNoSpace()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var result = query.GetDashboard("TD");
            Assert.Equal("Test Doctor", result.DoctorName);
            Assert.Equal("TD ", result.DoctorCode);
            Assert.Equal("Test Practice", result.PracticeName);
        }

        [Fact]
        public void GetDoctorDetailsTestFields()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var results = query.GetDoctorDetails("TD ");

            Assert.Single(results);

            var result = results.First();

            Assert.Equal("TD ", result.DoctorCode);
            Assert.Equal("Dr.", result.Title);
            Assert.Equal("Test", result.GivenName);
            Assert.Equal("Doctor", result.FamilyName);
            Assert.Equal("Address Line 1", result.HomeAddressLine1);
            Assert.Equal("Address Line 2", result.HomeAddressLine2);
            Assert.Equal("Melbourne", result.HomeSuburbTown);
            Assert.Equal("3000", result.HomePostcode);
            Assert.Equal("1", result.HomePhoneNumber);
            Assert.Equal("2", result.HomeFaxNumber);
            Assert.Equal("3", result.MobilePhoneNumber);
            Assert.Equal("General", result.DoctorTypeDescription);
            Assert.Equal("Company", result.CompanyName);
            Assert.Equal("Test Doctor", result.Name);
            Assert.Equal("MBBS, FRACGP", result.Quals);
            Assert.Equal("12345678", result.PrescriberNo);
            Assert.Equal("test@test.com", result.Email);
            Assert.Single(result.TreatingDoctorLocations);
            Assert.Equal("MED", result.TreatingDoctorLocations[0].ClinicCode);
            Assert.Equal("TD ", result.TreatingDoctorLocations[0].DoctorCode);
            Assert.Equal("123456A", result.TreatingDoctorLocations[0].ProviderNumber);
        }

        [Fact]
        public void GetDoctorDetailsTestNoSpace()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var results = query.GetDoctorDetails("TD2");
            Assert.Empty(results);
        }

        [Fact]
        public void GetDoctorDetailsTestInactive()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var results = query.GetDoctorDetails("TD");
            Assert.Single(results);

            var result = results.First();

            Assert.Equal("TD ", result.DoctorCode);
        }

        [Fact]
        public void GetDoctorDetailsTestNoMatch()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var results = query.GetDoctorDetails("AB");
            Assert.Empty(results);
        }

        [Fact]
        public void GetDoctorCodeFromUsernameTestResult()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var result = query.GetDoctorCodeFromUsername("TESTUSER");
            Assert.Equal("PD ", result);
        }

        [Fact]
        public void GetDoctorCodeFromUsernameTestNoMatch()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var result = query.GetDoctorCodeFromUsername("ABCD");
            Assert.Null(result);
        }

        [Fact]
        public void GetDoctorDetailsTestActiveClinicOnly()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            var results = query.GetDoctorDetails("TD");
            Assert.Single(results);

            var result = results.First();

            Assert.Single(result.TreatingDoctorLocations);
            Assert.Equal("MED", result.TreatingDoctorLocations[0].ClinicCode);
            Assert.Equal("TD ", result.TreatingDoctorLocations[0].DoctorCode);
            Assert.Equal("123456A", result.TreatingDoctorLocations[0].ProviderNumber);
        }

        [Fact]
        public void GetDoctorRolesTestFields()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            List<string> result = query.GetDoctorRoles("PD ", out string doctorUsername);

            Assert.Equal(2, result.Count);
            Assert.Equal("TESTUSER", doctorUsername);
            Assert.Equal("ROLE1", result[0]);
            Assert.Equal("ROLE2", result[1]);
        }

        [Fact]
        public void GetDoctorRolesTestNoMatch()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            try
            {
                List<string> result = query.GetDoctorRoles("NM", out string doctorUsername);
                Assert.Fail("Exception should have been thrown above");
            }
            catch (InvalidOperationException exception)
            {
                if (false == exception.Message.Equals("Sequence contains no elements"))
                    throw;
            }
        }

        [Fact]
        public void GetDoctorGroupIDTestFields()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            List<int> result = query.GetDoctorGroupID("PD ");

            Assert.Equal(3, result.Count);
            Assert.Equal(1141, result[0]);
            Assert.Contains(121, result);
            Assert.Contains(127, result);
        }

        [Fact]
        public void GetDoctorGroupIDTestNoMatch()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            List<int> result = query.GetDoctorGroupID("INV");
            Assert.Empty(result);
        }

        [Fact]
        public void GetDoctorGroupIDTestNoValue()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            List<int> result = query.GetDoctorGroupID("AN");
            Assert.Empty(result);
        }

        [Fact]
        public void IsValidDoctorIDTestValid()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            Boolean result = query.IsValidDoctorID("pd");
            Assert.True(result);
        }

        [Fact]
        public void IsValidDoctorIDTestInValid()
        {
            DoctorQuery query = new DoctorQuery(mockContext.Object);

            Boolean result = query.IsValidDoctorID("INV");
            Assert.False(result);
        }

        [Fact]
        public void GetUniqueDoctorCodesHavingProviderNumbersTest()
        {
            IDoctorQuery query = new DoctorQuery(mockContext.Object);

            List<string> doctorCodes = query.GetUniqueDoctorCodesHavingProviderNumbers();
            Assert.Equal(2, doctorCodes.Count);

            Assert.Collection(doctorCodes,
                item => Assert.Equal("TD", item),
                item => Assert.Equal("TD2", item));
        }
    }
}
