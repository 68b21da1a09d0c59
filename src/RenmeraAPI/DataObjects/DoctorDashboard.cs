/*
 * A doctor's dashboard: the doctor and practice names, a page of appointments and a result count.
 */
namespace RenmeraAPI.DataObjects
{
    public class DoctorDashboard
    {
        public string DoctorCode { get; set; }
        public string DoctorName { get; set; }
        public string PracticeName { get; set; }
        public AppointmentDetailList Appointments { get; set; }
        public int ResultCount { get; set; }
    }
}
