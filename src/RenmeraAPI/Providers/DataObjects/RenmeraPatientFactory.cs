/*
 * Supplies a new, empty RenmeraPatient each time it is asked, for the converter to fill.
 */
using RenmeraAPI.DataObjects;

namespace RenmeraAPI.Providers.DataObjects
{
    public class RenmeraPatientFactory : IRenmeraPatientFactory
    {
        public RenmeraPatient CreatePatient()
        {
            return new RenmeraPatient();
        }
    }
}
