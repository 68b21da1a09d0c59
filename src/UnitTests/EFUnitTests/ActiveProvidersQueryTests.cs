/*
 * Tests ActiveProvidersQuery against in-memory Superplus and Clinplus contexts built with
 * EntityFrameworkMock. Each test fills one mocked table with rows and registers it on the matching
 * context. It then builds the query over both contexts and asserts on what one method returns. The
 * date tests share a one-day window that starts at yesterday's midnight. Rows at yesterday or
 * later but before today are expected to count, while rows one second before yesterday or exactly
 * at today are not. Repeated doctor codes collapse to one, and Assert.Collection also fixes the
 * order of the results.
 */
using EF6Model.Superplus;
using System;
using System.Collections.Generic;
using Moq;
using EntityFrameworkMock;
using System.Linq;
using Xunit;
using RenmeraAPI.Providers.Database;
using EF6Model.Clinplus;

namespace UnitTests.EFUnitTests
{
    public class ActiveProvidersQueryTests
    {
        /// <summary>
        /// Midnight of the current local day from DateTime.Today; yesterday is exactly one day
        /// earlier, so the two values are the bounds of the window that the date queries are tested
        /// on.
        /// </summary>
        private readonly DateTime today;
        private readonly DateTime yesterday;
        /// <summary>
        /// xUnit constructs a new instance of this class for each test, so every test gets fresh
        /// mocked contexts and DbSet mocks registered in one test do not carry over to another.
        /// </summary>
        private readonly DbContextMock<SuperplusDB> superplusDbMockContext;
        private readonly DbContextMock<ClinplusDB> clinplusDbMockContext;

        public ActiveProvidersQueryTests()
        {
            today = DateTime.Today;
            yesterday = today.AddDays(-1);
            //ctor for mock context requires a fake connection string just to satisfy the requirement of having a constructor with a connectionStringArg parameter.
            superplusDbMockContext = new DbContextMock<SuperplusDB>("fake connection string");
            clinplusDbMockContext = new DbContextMock<ClinplusDB>("fake connection string");
        }

        [Fact]
        public void GetLastStatsDateTest()
        {
            //setup the in memory table
            var statsData = new List<LIC_DATABASE>
            {
                new LIC_DATABASE() // correct one
                {
                    // With a single row, the expected result is simply this row's STATS_DATE.
                    STATS_DATE = yesterday
                }
            };

            // Replaces the LIC_DATABASE set on the mocked Superplus context with one backed by
            // statsData, so the query reads this list instead of a database.
            superplusDbMockContext.CreateDbSetMock(x => x.LIC_DATABASE, statsData);

            // The query is built over both mocked contexts; only the set registered above holds
            // rows for this test.
            IActiveProvidersQuery query = new ActiveProvidersQuery(superplusDbMockContext.Object, clinplusDbMockContext.Object);
            var result = query.GetLastStatsDate();
            Assert.Equal(yesterday, result);
        }

        [Fact]
        public void GetUniqueDoctorCodesHavingAppointmentsTests()
        {
            // Passed in as the codes to look for; each code is given rows that probe a different
            // edge of the filter.
            var doctorCodes = new List<string>
            {
                "AD1",
                "AD2",
                "AD3",
                "AD4",
                "AD5"
            };

            // Traced against the window from yesterday to today: row 1 is one second early and row
            // 6 sits exactly on today, so both fall outside. Rows 2 and 3 both belong to AD2 and
            // must yield it only once. Row 4, one second before today, keeps AD3. Row 5 is inside
            // the window but has STATUS_CODE "CA" and is expected to be dropped.
            var data = new List<UNIFIED_APPOINTMENTS>
            {
                new UNIFIED_APPOINTMENTS() { // incorrect one, not given date
                    APPOINTMENT_ID = 1,
                    DOCTOR_CODE = doctorCodes[0],
                    START_POINT = yesterday.AddSeconds(-1)
                },
                new UNIFIED_APPOINTMENTS() { // correct one
                    APPOINTMENT_ID = 2,
                    DOCTOR_CODE = doctorCodes[1],
                    START_POINT = yesterday
                },
                new UNIFIED_APPOINTMENTS() { // correct one
                    APPOINTMENT_ID = 3,
                    DOCTOR_CODE = doctorCodes[1],
                    START_POINT = yesterday.AddSeconds(1)
                },
                new UNIFIED_APPOINTMENTS() { // correct one
                    APPOINTMENT_ID = 4,
                    DOCTOR_CODE = doctorCodes[2],
                    START_POINT = today.AddSeconds(-1)
                },
                new UNIFIED_APPOINTMENTS() { // incorrect one, not valid appointment
                    APPOINTMENT_ID = 5,
                    DOCTOR_CODE = doctorCodes[3],
                    START_POINT = yesterday,
                    STATUS_CODE = "CA"
                },
                new UNIFIED_APPOINTMENTS() { // incorrect one, not given date
                    APPOINTMENT_ID = 6,
                    DOCTOR_CODE = doctorCodes[4],
                    START_POINT = today
                }
            };

            superplusDbMockContext.CreateDbSetMock(x => x.UNIFIED_APPOINTMENTS, data);

            IActiveProvidersQuery query = new ActiveProvidersQuery(superplusDbMockContext.Object, clinplusDbMockContext.Object);

            // yesterday is the day being asked about; the expected results show that the window's
            // upper bound at the next midnight is exclusive.
            var result = query.GetUniqueDoctorCodesHavingAppointments(doctorCodes, yesterday);

            // ensure only two doctor codes filtered
            Assert.Equal(2, result.Count);
            // ensure the right two doctor codes exist
            Assert.Collection(result,
                item => Assert.Equal("AD2", item),
                item => Assert.Equal("AD3", item)
                );
        }

        [Fact]
        public void GetUniqueDoctorCodesHavingInvoicesTests()
        {
            var doctorCodes = new List<string>
            {
                "ID1",
                "ID2",
                "ID3",
                "ID4"
            };

            // Same layout as the appointment test, without a status row. ID1 is one second early
            // and ID4 is exactly at today, so both fall out. ID2 has two invoices that must yield
            // a single code, and ID3 at one second before today stays in.
            var data = new List<INVOICE>
            {
                new INVOICE() { // incorrect one, not given date
                    INVOICE_NUMBER = 1,
                    TREATING_DOCTOR_CODE = doctorCodes[0],
                    INVOICE_DATE = yesterday.AddSeconds(-1)
                },
                new INVOICE() { // correct one
                    INVOICE_NUMBER = 2,
                    TREATING_DOCTOR_CODE = doctorCodes[1],
                    INVOICE_DATE = yesterday
                },
                new INVOICE() { // correct one
                    INVOICE_NUMBER = 3,
                    TREATING_DOCTOR_CODE = doctorCodes[1],
                    INVOICE_DATE = yesterday.AddSeconds(1)
                },
                new INVOICE() { // correct one
                    INVOICE_NUMBER = 4,
                    TREATING_DOCTOR_CODE = doctorCodes[2],
                    INVOICE_DATE = today.AddSeconds(-1)
                },
                new INVOICE() { // incorrect one, not given date
                    INVOICE_NUMBER = 5,
                    TREATING_DOCTOR_CODE = doctorCodes[3],
                    INVOICE_DATE = today
                }
            };

            superplusDbMockContext.CreateDbSetMock(x => x.INVOICES, data);

            IActiveProvidersQuery query = new ActiveProvidersQuery(superplusDbMockContext.Object, clinplusDbMockContext.Object);

            // The expected count of 2 out of four candidate codes confirms both the date bounds
            // and the removal of the duplicate ID2.
            var result = query.GetUniqueDoctorCodesHavingInvoices(doctorCodes, yesterday);

            // ensure only two doctor codes filtered
            Assert.Equal(2, result.Count);
            // ensure the right two doctor codes exist
            Assert.Collection(result,
                item => Assert.Equal("ID2", item),
                item => Assert.Equal("ID3", item)
                );
        }

        [Fact]
        public void GetUniqueDoctorCodesHavingClinicalEncountersTests()
        {
            var doctorCodes = new List<string>
            {
                "ED1",
                "ED2",
                "ED3",
                "ED4",
                "ED5"
            };

            // Encounter rows mirror the invoice cases; ED5 is passed as a code to look for but has
            // no row at all, so it cannot appear in the result.
            var data = new List<CRS_ENCOUNTER>
            {
                new CRS_ENCOUNTER() { // incorrect one, not given date
                    ENCOUNTER_ID = 1,
                    DOCTOR_CODE = doctorCodes[0],
                    START_DATETIME = yesterday.AddSeconds(-1)
                },
                new CRS_ENCOUNTER() { // correct one
                    ENCOUNTER_ID = 2,
                    DOCTOR_CODE = doctorCodes[1],
                    START_DATETIME = yesterday
                },
                new CRS_ENCOUNTER() { // correct one
                    ENCOUNTER_ID = 3,
                    DOCTOR_CODE = doctorCodes[1],
                    START_DATETIME = yesterday.AddSeconds(1)
                },
                new CRS_ENCOUNTER() { // correct one
                    ENCOUNTER_ID = 4,
                    DOCTOR_CODE = doctorCodes[2],
                    START_DATETIME = today.AddSeconds(-1)
                },
                new CRS_ENCOUNTER() { // incorrect one, not given date
                    ENCOUNTER_ID = 5,
                    DOCTOR_CODE = doctorCodes[3],
                    START_DATETIME = today
                }
            };

            // Unlike appointments and invoices, encounters are registered on the Clinplus context,
            // so this method's data comes from there.
            clinplusDbMockContext.CreateDbSetMock(x => x.CRS_ENCOUNTER, data);

            IActiveProvidersQuery query = new ActiveProvidersQuery(superplusDbMockContext.Object, clinplusDbMockContext.Object);

            var result = query.GetUniqueDoctorCodesHavingClinicalEncounters(doctorCodes, yesterday);

            // ensure only two doctor codes filtered
            Assert.Equal(2, result.Count);
            // ensure the right two doctor codes exist
            Assert.Collection(result,
                item => Assert.Equal("ED2", item),
                item => Assert.Equal("ED3", item)
                );
        }
    }
}
