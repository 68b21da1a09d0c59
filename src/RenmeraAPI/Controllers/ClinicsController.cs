/*
 * Serves GET api/v1/clinics, passing the optional code query value to the provider and returning
 * the active clinics it finds.
 */
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/clinics")]
    public class ClinicsController : RenmeraController
    {
        private readonly ClinicDetailsProvider clinicDetailsProvider;

        public ClinicsController(ClinicDetailsProvider clinicDetailsProvider)
        {
            this.clinicDetailsProvider = clinicDetailsProvider;
        }

        [HttpGet]
        public ActionResult Get(string code)
        {
            return Ok(clinicDetailsProvider.GetActiveClinics(code));
        }
    }
}
