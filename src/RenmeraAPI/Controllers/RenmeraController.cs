using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Controllers
{
    [ApiController]
    public abstract class RenmeraController : ControllerBase
    {
        /// <summary>
        /// The doctor code of the signed-in user.
        /// </summary>
        protected string DoctorCode => HttpContext.RequestServices.GetRequiredService<IDoctorQuery>().GetDoctorCodeFromUsername(User.Identity.Name);

        /// <summary>
        /// 200 with the value, or 404 where there is none.
        /// </summary>
        protected ActionResult Found(object value)
        {
            return value == null ? NotFound() : Ok(value);
        }
    }
}
