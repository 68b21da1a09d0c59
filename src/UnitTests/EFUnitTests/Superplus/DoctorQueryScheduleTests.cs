/*
 * Checks DoctorQuery.GetDoctorSchedulesAtClinic for doctor "PD " against a mocked SuperplusDB
 * holding two overlapping schedules at clinic MED, one clinic-wide exclusion and one doctor
 * exclusion. Each Fact probes a single date chosen just inside or just outside a boundary.
 * Together they pin down four rules: schedule BEGIN_DATE and END_DATE are both inclusive, every
 * schedule covering the date is returned, and a date on an exclusion's first day empties the
 * result. The day after the clinic exclusion ends is not excluded.
 */
using System;
using System.Linq;
using EF6Model.Superplus;
using EntityFrameworkMock;
using Xunit;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Superplus
{
    public class DoctorQueryScheduleTests
    {
        private readonly SCHEDULE[] schedules;
        private readonly CLINIC[] clinics;
        private readonly CLINIC_SCHEDULE_EXCLUSIONS[] clinicExclusions;
        private readonly DOCTOR_SCHEDULE_EXCLUSIONS[] doctorExclusions;
        private readonly DbContextMock<SuperplusDB> mockContext;
        public DoctorQueryScheduleTests()
        {
            // Clinic "ME" is inactive, but no schedule refers to it, so none of these tests
            // depends on how inactive clinics are handled.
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

            // Schedule 2 lies entirely within schedule 1's range. Any date from schedule 2's
            // BEGIN_DATE to its END_DATE therefore matches both rows. The exclusion tests pick
            // dates in that overlap to show that every match is removed, not just one.
            schedules = new SCHEDULE[]
            {
                new SCHEDULE
                {
                    SCHEDULE_ID = 1,
                    DOCTOR_CODE = "PD ",
                    BEGIN_DATE = new DateTime(2019, 12,10),
                    END_DATE = new DateTime(2020, 12,10),
                    CLINIC_CODE = "MED"
                },
                new SCHEDULE
                {
                    SCHEDULE_ID = 2,
                    DOCTOR_CODE = "PD ",
                    BEGIN_DATE = new DateTime(2019, 12,16),
                    END_DATE = new DateTime(2020, 4,10),
                    CLINIC_CODE = "MED"
                }
            };

            // The clinic exclusion lies inside both schedules. No test reads NOTES.
            clinicExclusions = new CLINIC_SCHEDULE_EXCLUSIONS[]
            {
                new CLINIC_SCHEDULE_EXCLUSIONS
                {
                    CLINIC_CODE = "MED",
                    START_DATE = new DateTime(2019, 12, 23),
                    END_DATE = new DateTime(2020,1,3),
                    NOTES = "XMas"
                }
            };

            // This exclusion starts two days after the clinic exclusion ends. That leaves exactly
            // one uncovered day between them, which DoctorExclusion1 uses as its control date.
            doctorExclusions = new DOCTOR_SCHEDULE_EXCLUSIONS[]
            {
                new DOCTOR_SCHEDULE_EXCLUSIONS
                {
                    CLINIC_CODE = "MED",
                    DOCTOR_CODE = "PD ",
                    NOTES = "LongHols",
                    START_DATE = new DateTime(2020,1,5),
                    END_DATE = new DateTime(2020,1,16)
                }
            };
            // Each CreateDbSetMock call backs one DbSet property with its array. The returned set
            // mocks are not kept because the tests only read through mockContext.Object.
            mockContext = new DbContextMock<SuperplusDB>("connection");
            mockContext.CreateDbSetMock(x => x.CLINICS, clinics);
            mockContext.CreateDbSetMock(x => x.SCHEDULES, schedules);
            mockContext.CreateDbSetMock(x => x.CLINIC_SCHEDULE_EXCLUSIONS, clinicExclusions);
            mockContext.CreateDbSetMock(x => x.DOCTOR_SCHEDULE_EXCLUSIONS, doctorExclusions);
        }

        /// <summary>
        /// BEGIN_DATE itself counts as scheduled. Asking on schedule 1's first day returns that
        /// schedule alone, because schedule 2 starts six days later.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestBoundInner1()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2019, 12, 10));
            //assert
            Assert.Single(res);
            Assert.Equal(1, res[0].SCHEDULE_ID);
        }

        /// <summary>
        /// This date is one day before schedule 1's BEGIN_DATE and before either schedule starts,
        /// so nothing matches.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestBoundInner2()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2019, 12, 9));
            //assert
            Assert.Empty(res);
        }

        /// <summary>
        /// END_DATE is inclusive too. Schedule 1's last day still returns it, while schedule 2
        /// ended months earlier and is absent.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestBoundOuter1()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2020, 12, 10));
            //assert
            Assert.Single(res);
            Assert.Equal(1, res[0].SCHEDULE_ID);
        }

        /// <summary>
        /// One day past schedule 1's END_DATE, no schedule covers the date, so the result is empty.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestBoundOuter2()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2020, 12, 11));
            //assert
            Assert.Empty(res);
        }

        /// <summary>
        /// Schedule 2's BEGIN_DATE falls inside schedule 1, so both rows come back. The checks
        /// confirm each SCHEDULE_ID appears exactly once, regardless of order.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestMultiple()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2019, 12, 16));
            //assert
            Assert.Equal(2, res.Count);
            Assert.True(res.Where(x => x.SCHEDULE_ID == 1).Count() == 1);
            Assert.True(res.Where(x => x.SCHEDULE_ID == 2).Count() == 1);
        }

        /// <summary>
        /// This is the clinic exclusion's first day. Both otherwise matching schedules are dropped,
        /// so the exclusion's START_DATE is inclusive.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestClinicExclusion1()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2019, 12, 23));
            //assert
            Assert.Empty(res);
        }

        /// <summary>
        /// This is the day before the clinic exclusion, and both schedules are returned. That shows
        /// the empty result in ClinicExclusion1 comes from the exclusion, not from the schedule
        /// ranges.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestClinicExclusion2()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2019, 12, 22));
            //assert
            Assert.Equal(2,res.Count);
        }

        /// <summary>
        /// This is the gap day after the clinic exclusion ends and before the doctor exclusion
        /// starts. Both schedules still come back, so neither exclusion reaches this day.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestDoctorExclusion1()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2020, 1, 4));
            //assert
            Assert.Equal(2, res.Count);
        }

        /// <summary>
        /// This is the doctor exclusion's first day for "PD " at MED. It removes both schedules,
        /// just as the clinic exclusion does on its first day.
        /// </summary>
        [Fact]
        public void GetDoctorSchedulesAtClinicTestDoctorExclusion2()
        {
            //arrange
            var target = new DoctorQuery(mockContext.Object);

            //act
            var res = target.GetDoctorSchedulesAtClinic("PD ", new DateTime(2020, 1, 5));
            //assert
            Assert.Empty(res);
        }
    }
}
