using System;
using System.Collections.Generic;
using System.Linq;
using EF6Model.Superplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    /// <summary>
    /// Doctors, their staff records and schedules. Doctor codes are compared without their padding; a null code matches none.
    /// </summary>
    public class DoctorQuery : IDoctorQuery
    {
        private readonly SuperplusDB superplus;

        public DoctorQuery(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        public DoctorDashboard GetDashboard(string doctorCode)
        {
            var doctor = superplus.TREATING_DOCTORS.FirstOrDefault(d => d.DOCTOR_CODE.Trim() == doctorCode.Trim());
            if (doctor == null)
            {
                return null;
            }

            return new DoctorDashboard
            {
                DoctorCode = doctor.DOCTOR_CODE,
                DoctorName = doctor.NAME,
                PracticeName = superplus.PRACTICE.Select(p => p.PRACTICE_NAME).FirstOrDefault()
            };
        }

        /// <summary>
        /// The active doctor with the code, with the provider numbers at the active clinics.
        /// </summary>
        public List<TreatingDoctor> GetDoctorDetails(string doctorCode)
        {
            var activeClinics = superplus.CLINICS.Where(c => c.ISACTIVE == "Y").Select(c => c.CLINIC_CODE).ToList();
            var doctors = superplus.TREATING_DOCTORS
                .Where(d => d.DOCTOR_CODE.Trim() == doctorCode.Trim() && d.IS_ACTIVE == "Y")
                .ToList();

            return doctors.Select(d => new TreatingDoctor
            {
                DoctorCode = d.DOCTOR_CODE,
                Title = d.TITLE,
                GivenName = d.GIVEN_NAME,
                FamilyName = d.FAMILY_NAME,
                HomeAddressLine1 = d.HOME_ADDRESS_LINE_1,
                HomeAddressLine2 = d.HOME_ADDRESS_LINE_2,
                HomeSuburbTown = d.HOME_SUBURB_TOWN,
                HomePostcode = d.HOME_POSTCODE,
                HomePhoneNumber = d.HOME_PHONE_NUMBER,
                HomeFaxNumber = d.HOME_FAX_NUMBER,
                MobilePhoneNumber = d.MOBILE_PHONE_NUMBER,
                DoctorTypeDescription = d.DOCTOR_TYPE_DESCRIPTION,
                CompanyName = d.COMPANY_NAME,
                Name = d.NAME,
                Quals = d.QUALS,
                PrescriberNo = d.PRESCRIBER_NO,
                Email = d.EMAIL,
                TreatingDoctorLocations = superplus.TREATING_DOCTOR_LOCATIONS
                    .Where(l => l.DOCTOR_CODE == d.DOCTOR_CODE && activeClinics.Contains(l.CLINIC_CODE))
                    .Select(l => new TreatingDoctorLocation
                    {
                        DoctorCode = l.DOCTOR_CODE,
                        ClinicCode = l.CLINIC_CODE,
                        ProviderNumber = l.PROVIDER_NUMBER
                    })
                    .ToList()
            }).ToList();
        }

        /// <summary>
        /// The doctor code of the active staff member with the user name (in any case), or null.
        /// </summary>
        public string GetDoctorCodeFromUsername(string userName)
        {
            return superplus.STAFF
                .Where(s => s.USER_NAME.ToUpper() == userName.ToUpper() && s.IS_ACTIVE == "Y")
                .Select(s => s.DOCTOR_CODE)
                .FirstOrDefault();
        }

        /// <summary>
        /// The role names and the user name of the doctor's active staff record; throws when there is none.
        /// </summary>
        public List<string> GetDoctorRoles(string doctorCode, out string doctorUsername)
        {
            var staff = ActiveStaff(doctorCode).First();
            doctorUsername = staff.USER_NAME;
            return staff.ROLES.Select(r => r.ROLE_NAME).ToList();
        }

        /// <summary>
        /// The doctor's clinical history group followed by the groups shared with it; empty when the doctor has none.
        /// </summary>
        public List<int> GetDoctorGroupID(string doctorCode)
        {
            var groupId = ActiveStaff(doctorCode).Select(s => s.CLINICAL_HIST_GROUP_ID).FirstOrDefault();
            if (groupId == null)
            {
                return new List<int>();
            }

            var groups = new List<int> { groupId.Value };
            groups.AddRange(superplus.CLINICAL_HIST_GROUP_ITEMS
                .Where(g => g.SHARED_GROUP_ID == groupId.Value)
                .Select(g => g.GROUP_ID));
            return groups;
        }

        public bool IsValidDoctorID(string doctorCode)
        {
            return ActiveStaff(doctorCode).Any();
        }

        public List<string> GetUniqueDoctorCodesHavingProviderNumbers()
        {
            return superplus.TREATING_DOCTOR_LOCATIONS
                .Where(l => l.PROVIDER_NUMBER != null && l.PROVIDER_NUMBER != "")
                .Select(l => l.DOCTOR_CODE.Trim())
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The doctor's schedules at active clinics that cover the date, unless the clinic or the doctor
        /// at that clinic has an exclusion covering it.
        /// </summary>
        public List<SCHEDULE> GetDoctorSchedulesAtClinic(string doctorCode, DateTime date)
        {
            var activeClinics = superplus.CLINICS.Where(c => c.ISACTIVE == "Y").Select(c => c.CLINIC_CODE);
            var clinicExclusions = superplus.CLINIC_SCHEDULE_EXCLUSIONS
                .Where(e => e.START_DATE <= date && e.END_DATE >= date)
                .Select(e => e.CLINIC_CODE);
            var doctorExclusions = superplus.DOCTOR_SCHEDULE_EXCLUSIONS
                .Where(e => e.DOCTOR_CODE.Trim() == doctorCode.Trim() && e.START_DATE <= date && e.END_DATE >= date)
                .Select(e => e.CLINIC_CODE);

            return superplus.SCHEDULES
                .Where(s => doctorCode != null && s.DOCTOR_CODE.Trim() == doctorCode.Trim()
                    && s.BEGIN_DATE <= date
                    && (s.END_DATE == null || s.END_DATE >= date)
                    && activeClinics.Contains(s.CLINIC_CODE)
                    && !clinicExclusions.Contains(s.CLINIC_CODE)
                    && !doctorExclusions.Contains(s.CLINIC_CODE))
                .ToList();
        }

        private IQueryable<STAFF> ActiveStaff(string doctorCode)
        {
            return superplus.STAFF.Where(s => doctorCode != null && s.DOCTOR_CODE.Trim() == doctorCode.Trim().ToUpper() && s.IS_ACTIVE == "Y");
        }
    }
}
