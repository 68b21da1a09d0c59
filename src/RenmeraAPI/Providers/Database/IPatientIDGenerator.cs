/*
 * Declares the source of new patient ids used when inserting patients.
 */
namespace RenmeraAPI.Providers.Database
{
    public interface IPatientIDGenerator
    {
        int GetNextPatientIDFromGenerator();
    }
}
