/*
 * Creates a RenmeraPatient object.
 */
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public interface IRenmeraPatientFactory
    {
        RenmeraPatient CreatePatient();
    }
}
