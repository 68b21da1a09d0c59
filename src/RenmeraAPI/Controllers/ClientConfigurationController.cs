/*
 * Serves GET api/v1/clientconfiguration with a host query value, returning with 200 whatever
 * client configuration the provider builds for that host.
 */
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Providers.DataObjects;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/clientconfiguration")]
    public class ClientConfigurationController : RenmeraController
    {
        private readonly IRenmeraClientConfigurationProvider clientConfigurationProvider;

        public ClientConfigurationController(IRenmeraClientConfigurationProvider clientConfigurationProvider)
        {
            this.clientConfigurationProvider = clientConfigurationProvider;
        }

        [HttpGet]
        public ActionResult Get(string host)
        {
            return Ok(clientConfigurationProvider.GetClientConfiguration(host));
        }
    }
}
