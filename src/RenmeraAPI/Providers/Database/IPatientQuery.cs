/*
 * Declares patient reads and writes: checks and lookups by id, filling the preferred contact,
 * history, update and insert, paged recalls, and a field-by-field search. It also declares a raw
 * Firebird SQL path, where GetWhereFilterClause builds the filter text that DistinctPatients pages
 * through with its parameters.
 */
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.Database
{
    public interface IPatientQuery
    {
        bool IsValidPatientID(int patientId);
        RenmeraPatient GetPatientFromID(int patientId);
        void SetPreferredContact(RenmeraPatient patient);
        PatientHistory GetPatientHistoryFromID(int patientId);
        bool UpdatePatientWithID(int patientId, RenmeraPatient patient);
        int InsertPatient(RenmeraPatient patient);
        List<Recall> GetRecallsForPatient(int patientId, int? offset, int limit);
        List<RenmeraPatient> SearchPatients(RenmeraPatient search);
        string GetWhereFilterClause(List<string> conditions);
        List<RenmeraPatient> DistinctPatients(string filter, List<FbParameter> parameters, int? from, int take);
    }
}
