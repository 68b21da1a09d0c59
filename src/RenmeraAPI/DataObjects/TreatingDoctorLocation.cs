/*
 * Pairs a doctor code and a clinic code with a provider number.
 */
namespace RenmeraAPI.DataObjects
{
    public class TreatingDoctorLocation
    {
        public string DoctorCode { get; set; }
        public string ClinicCode { get; set; }
        public string ProviderNumber { get; set; }
    }
}
