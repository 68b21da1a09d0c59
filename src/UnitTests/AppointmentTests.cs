/*
 * Unit tests for AppointmentProvider that replace each of its query and schedule dependencies with
 * Moq mocks, so only the provider's own paging, flag setting and null handling are checked. Each
 * test sets up the mocks it needs, builds a provider from all six mock objects in constructor
 * order, calls one provider method and asserts on the result. xUnit creates a new class instance
 * for every test, so the constructor's mocks and their setups are never shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Xunit;
using RenmeraAPI.DataObjects;
using RenmeraAPI.Providers.DataObjects;
using RenmeraAPI.Providers.Database;
using Microsoft.Extensions.Logging;

namespace UnitTests
{
    public class AppointmentsTests
    {
        /// <summary>
        /// Setups match only on the exact arguments given, so the provider must pass the same
        /// doctor code and date for a canned value to come back; unmatched calls get Moq's default
        /// values instead.
        /// </summary>
        private readonly Mock<IAppointmentQuery> mockApptQuery;
        private readonly Mock<IDoctorQuery> mockDoctorQuery;
        private readonly Mock<IResultQuery> mockResultQuery;
        private readonly Mock<IEncounterQuery> mockEncounterQuery;
        private readonly Mock<IScheduleSlotProvider> mockSchedSlotProvider;
        private readonly Mock<ILogger<AppointmentProvider>> mockLogger;

        /// <summary>
        /// The trailing space is part of the value, and every setup and call uses this same
        /// constant so the argument matches stay exact.
        /// </summary>
        private const string CDoctorCode = "PD ";
        private const int CPatientID = 11231;

        public AppointmentsTests()
        {
            mockApptQuery = new Mock<IAppointmentQuery>();
            mockDoctorQuery = new Mock<IDoctorQuery>();
            mockResultQuery = new Mock<IResultQuery>();
            mockEncounterQuery = new Mock<IEncounterQuery>();
            mockSchedSlotProvider = new Mock<IScheduleSlotProvider>();
            mockLogger = new Mock<ILogger<AppointmentProvider>>();
        }

        /// <summary>
        /// Builds back-to-back five-minute appointments for one patient and doctor starting at
        /// 06:00, so index 2 runs 06:10 to 06:15; the mocked query returns all of them whatever
        /// their dates.
        /// </summary>
        private List<Appointment> CreateAppointments(int number) {
            List<Appointment> appts = new List<Appointment>();
            DateTime start = new DateTime(2019, 7, 17, 6, 0, 0);
            for (int i=0; i < number; ++i) {
                appts.Add(
                    new Appointment() { 
                        PatientID = CPatientID, 
                        DoctorCode = CDoctorCode,
                        StartTime = start.AddMinutes(i * 5),
                        EndTime = start.AddMinutes((i+1) * 5)
                    }
                );            
            }
            return appts;
        }

        /// <summary>
        /// Canned result for the doctor-group lookup; the encounter mock accepts any list, so these
        /// ids do not affect matching.
        /// </summary>
        private List<int> CreateGroupIds() {
            return new List<int>() {11, 19};
        }

        [Fact]
        public void GetListOfAppointmentsTestLimitRecords()
        {
            var fromDate = new DateTime(2019, 7, 18);
            List<Appointment> appts = CreateAppointments(30);
            List<int> groupIds = CreateGroupIds();

            // It.IsAny lets the end-date argument be anything, including null, so the setup
            // matches whatever end date the provider passes.
            mockApptQuery.Setup(x => x.GetListOfAppointments(CDoctorCode, fromDate, It.IsAny<DateTime?>())).Returns(
                appts.AsQueryable());
            mockDoctorQuery.Setup(x => x.GetDoctorGroupID(CDoctorCode)).Returns(
                groupIds);
            // The encounter and result mocks fix the flags that the asserts below expect on each
            // appointment.
            mockEncounterQuery.Setup(x => x.PatientHasEncounters(CPatientID, It.IsAny<List<int>>())).Returns(
                true
            );
            mockResultQuery.Setup(x => x.PatientHasResults(CPatientID)).Returns(
                false
            );

            var apptProvider = new AppointmentProvider(
                mockApptQuery.Object, mockDoctorQuery.Object, mockResultQuery.Object, 
                mockEncounterQuery.Object, mockSchedSlotProvider.Object, mockLogger.Object);

            // The third argument is the offset and the fifth the page size; with a null offset and
            // a limit of 20, the first 20 of the 30 appointments are expected.
            List<Appointment> results = apptProvider.GetListOfAppointments(CDoctorCode, fromDate, null, null, 20);
            
            // Offset 20 on 30 records leaves 30 - 20 = 10, which is below the limit of 20, so the
            // last page is short.
            List<Appointment> resultsWithOffset = apptProvider.GetListOfAppointments(CDoctorCode, fromDate, 20, null, 20);

            Assert.Equal(20, results.Count);
            // HasHistory is expected to be true because the encounter mock returns true, and
            // HasResults false because the result mock returns false.
            Assert.True(results[0].HasHistory);
            Assert.False(results[0].HasResults);
            Assert.Equal(CPatientID, results[0].PatientID);

            Assert.Equal(10, resultsWithOffset.Count);
        }


        [Fact]
        public void GetAppointmentDetailListTestLimitRecords()
        {
            var fromDate = new DateTime(2019, 7, 18);
            List<Appointment> appts = CreateAppointments(30);
            List<int> groupIds = CreateGroupIds();

            mockApptQuery.Setup(x => x.GetListOfAppointments(CDoctorCode, fromDate, It.IsAny<DateTime?>())).Returns(
                appts.AsQueryable());
            mockDoctorQuery.Setup(x => x.GetDoctorGroupID(CDoctorCode)).Returns(
                groupIds);
            mockEncounterQuery.Setup(x => x.PatientHasEncounters(CPatientID, It.IsAny<List<int>>())).Returns(
                true
            );
            mockResultQuery.Setup(x => x.PatientHasResults(CPatientID)).Returns(
                false
            );

            // A single slot from 07:00 to 16:00 is what the day start and end asserts below
            // expect.
            mockSchedSlotProvider.Setup(x => x.GetScheduleSlots(CDoctorCode, fromDate)).Returns(
                new List<ScheduleSlot>() {
                    new ScheduleSlot() { Start = new DateTime(2019, 7, 18, 7, 0, 0),
                        End = new DateTime(2019, 7, 18, 16, 0, 0)
                    }
                }
            );

            var apptProvider = new AppointmentProvider(
                mockApptQuery.Object, mockDoctorQuery.Object, mockResultQuery.Object,
                mockEncounterQuery.Object, mockSchedSlotProvider.Object, mockLogger.Object);

            AppointmentDetailList detailList = apptProvider.GetAppointmentDetailList(CDoctorCode, fromDate, null, null, 20);
            
            AppointmentDetailList detailListWithOffset = apptProvider.GetAppointmentDetailList(CDoctorCode, fromDate, 20, null, 20);

            // TotalCount stays 30 on both pages, so it counts all appointments before the limit
            // and offset are applied.
            Assert.Equal(30, detailList.TotalCount);
            // A null offset is expected to be reported as 0.
            Assert.Equal(0, detailList.From);
            Assert.Equal(20, detailList.Appointments.Count);
            Assert.Equal(CPatientID, detailList.Appointments[0].PatientID);
            Assert.Equal(new DateTime(2019, 7, 18, 7, 0, 0), detailList.DayStartTime);
            Assert.Equal(new DateTime(2019, 7, 18, 16, 0, 0), detailList.DayEndTime);

            Assert.Equal(30, detailListWithOffset.TotalCount);
            // The offset passed in is echoed back as From, and 10 appointments remain after it.
            Assert.Equal(20, detailListWithOffset.From);
            Assert.Equal(10, detailListWithOffset.Appointments.Count);
        }

        [Fact]
        public void GetNextAppointmentForPatientTest()
        {
            var fromDate = new DateTime(2019, 7, 18);
            List<int> groupIds = CreateGroupIds();
            var appointments = new List<Appointment>() {  
                new Appointment() { PatientID = CPatientID  }
            };

            // A one-element query makes that appointment the expected result, with its flags
            // filled from the encounter and result mocks.
            mockApptQuery.Setup(x => x.GetNextAppointmentForPatient(CPatientID)).Returns(
                appointments.AsQueryable());
            mockEncounterQuery.Setup(x => x.PatientHasEncounters(CPatientID, It.IsAny<List<int>>())).Returns(
                true
            );
            mockResultQuery.Setup(x => x.PatientHasResults(CPatientID)).Returns(
                false
            );

            var apptProvider = new AppointmentProvider(
                mockApptQuery.Object, mockDoctorQuery.Object, mockResultQuery.Object,
                mockEncounterQuery.Object, mockSchedSlotProvider.Object, mockLogger.Object);

            Appointment appointment = apptProvider.GetNextAppointmentForPatient(CPatientID);

            Assert.Equal(appointment.PatientID, CPatientID);
            Assert.True(appointment.HasHistory);
            Assert.False(appointment.HasResults);
        }

        [Fact]
        public void GetNextAppointmentForPatientTestNoResults()
        {
            var fromDate = new DateTime(2019, 7, 18);
            List<int> groupIds = CreateGroupIds();
            var appointments = new List<Appointment>();

            // An empty query models a patient with no upcoming appointment.
            mockApptQuery.Setup(x => x.GetNextAppointmentForPatient(CPatientID)).Returns(
                appointments.AsQueryable());
            mockEncounterQuery.Setup(x => x.PatientHasEncounters(CPatientID, It.IsAny<List<int>>())).Returns(
                true
            );
            mockResultQuery.Setup(x => x.PatientHasResults(CPatientID)).Returns(
                false
            );

            var apptProvider = new AppointmentProvider(
                mockApptQuery.Object, mockDoctorQuery.Object, mockResultQuery.Object,
                mockEncounterQuery.Object, mockSchedSlotProvider.Object, mockLogger.Object);

            Appointment appointment = apptProvider.GetNextAppointmentForPatient(CPatientID);

            // With nothing to return, the provider is expected to give null rather than throw.
            Assert.Null(appointment);
        }
    }
}
