/*
 * Draws new patient ids from the Firebird generator GEN_PATIENT_ID through a raw SQL query.
 */
using System.Linq;
using EF6Model.Superplus;

namespace RenmeraAPI.Providers.Database
{
    public class PatientIDGenerator : IPatientIDGenerator
    {
        private const string CNextPatientIDQuery = "SELECT GEN_ID(GEN_PATIENT_ID, 1) FROM RDB$DATABASE";

        private readonly IRawSqlRunner<SuperplusDB> rawSql;

        public PatientIDGenerator(IRawSqlRunner<SuperplusDB> rawSql)
        {
            this.rawSql = rawSql;
        }

        public int GetNextPatientIDFromGenerator()
        {
            // Each call advances the generator by one. Single throws unless exactly one row comes
            // back.
            return rawSql.SqlQuery<int>(CNextPatientIDQuery).Single();
        }
    }
}
