/*
 * Declares doctor lookups: dashboard and details by doctor code, the code for a user name, roles
 * with the user name, history groups, a validity check, codes having provider numbers, and
 * schedules for a date.
 */
using System;
using System.Collections.Generic;
using EF6Model.Superplus;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IDoctorQuery
    {
        DoctorDashboard GetDashboard(string doctorCode);
        List<TreatingDoctor> GetDoctorDetails(string doctorCode);
        string GetDoctorCodeFromUsername(string userName);
        List<string> GetDoctorRoles(string doctorCode, out string doctorUsername);
        List<int> GetDoctorGroupID(string doctorCode);
        bool IsValidDoctorID(string doctorCode);
        List<string> GetUniqueDoctorCodesHavingProviderNumbers();
        List<SCHEDULE> GetDoctorSchedulesAtClinic(string doctorCode, DateTime date);
    }
}
