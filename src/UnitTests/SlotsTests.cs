/*
 * Unit tests for ScheduleSlotProvider that check how it splits a doctor's daily schedule blocks
 * into timed slots on a given date. A mocked IDoctorQuery returns one repeating schedule with two
 * blocks, built by the helper methods in the constructor. The tests check the first slot, the
 * total count, a slot cut short at the end of its block, an empty result, and upper-casing of a
 * lower-case doctor code.
 */
using System;
using System.Collections.Generic;
using Moq;
using EF6Model.Superplus;
using Xunit;
using RenmeraAPI.Providers.Database;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
	public class ScheduleSlotsTests
	{
		private readonly Mock<IDoctorQuery> mockDoctorQuery;

		private const string doctorCode = "DC";
		private const string clinicCode = "CC";
		private const int scheduleID = 100;

		/// <summary>
		/// The date part is a fixed base date, so only the time of day carries meaning, and the
		/// tests expect the provider to place that time on the requested date.
		/// </summary>
		private DAILY_SCHEDULES CreateDailySchedule(TimeSpan start, TimeSpan end, int day, int interval, SCHEDULE parent)
		{
			return new DAILY_SCHEDULES()
			{
				SCHEDULE_ID = scheduleID,
				START_TIME = new DateTime(1899, 12, 30).Add(start),
				END_TIME = new DateTime(1899, 12, 30).Add(end),
				DAY_ID = day,
				APPOINTMENT_ACTIVITY_TYPES = new APPOINTMENT_ACTIVITY_TYPES()
				{
					DESCRIPTION = "Testing"
				},
				INTERVAL = interval,
				SCHEDULE = parent
			};
		}

		private List<DAILY_SCHEDULES> CreateDailyScheduleList(SCHEDULE parent)
		{
			// At 15 minutes, 9:00–12:00 gives 12 slots, and at 75 minutes, 13:30–16:30 gives slots
			// at 13:30, 14:45 and 16:00, with the last one cut at 16:30, so 15 slots in all.
			var list = new List<DAILY_SCHEDULES>()
			{
				CreateDailySchedule(new TimeSpan(9, 0, 0), new TimeSpan(12, 0, 0), 23, 15, parent),
				CreateDailySchedule(new TimeSpan(13, 30, 0), new TimeSpan(16, 30, 0), 23, 75, parent)
			};

			return list;
		}

		private readonly List<SCHEDULE> scheduleList = new List<SCHEDULE>();

		public ScheduleSlotsTests()
		{
			mockDoctorQuery = new Mock<IDoctorQuery>();

			// BEGIN_DATE is 23 days before curDate and both blocks use DAY_ID 23 within a 28-day
			// repeat, which the tests expect to fall on curDate.
			var schedule = new SCHEDULE
			{
				SCHEDULE_ID = scheduleID,
				CLINIC_CODE = clinicCode,
				DOCTOR_CODE = doctorCode,
				BEGIN_DATE = curDate.AddDays(-23),
				END_DATE = null,
				DAYS_TO_REPEAT = 28,
			};
			schedule.DAILY_SCHEDULES = CreateDailyScheduleList(schedule);

			scheduleList.Add(schedule);
		}

		/// <summary>
		/// The field is static, so it is set before the instance constructor reads it even though
		/// it is declared below.
		/// </summary>
		private static readonly DateTime curDate = new DateTime(2018, 4, 10);

		[Fact]
		public void TestGetScheduleDaysForDoctor()
		{
			mockDoctorQuery.Setup(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate))
				.Returns(scheduleList);

			var provider = new ScheduleSlotProvider(mockDoctorQuery.Object);
			var result = provider.GetScheduleSlots(doctorCode, curDate);

			// This checks that the provider queries exactly once, with the code and date as given.
			mockDoctorQuery.Verify(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate), Times.Once);

			Assert.Equal("Testing", result[0].TypeDescription);
			Assert.Equal(new DateTime(2018, 4, 10, 9, 0, 0), result[0].Start);
			Assert.Equal(new DateTime(2018, 4, 10, 9, 15, 0), result[0].End);

			Assert.Equal(15, result.Count);
		}

		[Fact]
		public void TestGetScheduleDaysForDoctorNoResults()
		{
			mockDoctorQuery.Setup(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate))
				.Returns(new List<SCHEDULE>());

			var provider = new ScheduleSlotProvider(mockDoctorQuery.Object);
			var result = provider.GetScheduleSlots(doctorCode, curDate);

			mockDoctorQuery.Verify(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate), Times.Once);

			// An empty schedule list must give an empty, non-null result.
			Assert.Empty(result);
		}

		[Fact]
		public void TestGetScheduleDaysForDoctorTruncatedSchedule()
		{
			mockDoctorQuery.Setup(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate))
				.Returns(scheduleList);

			var provider = new ScheduleSlotProvider(mockDoctorQuery.Object);
			var result = provider.GetScheduleSlots(doctorCode, curDate);

			mockDoctorQuery.Verify(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate), Times.Once);

			// Index 14 is the last slot, and the 75-minute slot starting at 16:00 would end at
			// 17:15, so it is expected to be cut to the block's 16:30 end.
			Assert.Equal(new DateTime(2018, 4, 10, 16, 0, 0), result[14].Start);
			Assert.Equal(new DateTime(2018, 4, 10, 16, 30, 0), result[14].End);
		}

		[Fact]
		public void TestGetScheduleDaysForDoctorLowercase()
		{
			mockDoctorQuery.Setup(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate))
				.Returns(scheduleList);

			var provider = new ScheduleSlotProvider(mockDoctorQuery.Object);
			var result = provider.GetScheduleSlots(doctorCode.ToLower(), curDate);

			// Verifying with "DC" shows that the provider is expected to upper-case the code
			// before it queries.
			mockDoctorQuery.Verify(x => x.GetDoctorSchedulesAtClinic(doctorCode, curDate), Times.Once);

			Assert.Equal("Testing", result[0].TypeDescription);
			Assert.Equal(new DateTime(2018, 4, 10, 9, 0, 0), result[0].Start);
			Assert.Equal(new DateTime(2018, 4, 10, 9, 15, 0), result[0].End);

			Assert.Equal(15, result.Count);
		}
	}
}
