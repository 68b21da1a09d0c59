/*
 * Issues ASP.NET Core bearer tokens in the OAuth password-grant form. A form post with grant_type
 * password and valid credentials signs the user in; other grants or bad credentials get 400 with
 * an OAuth error code.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.BearerToken;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RenmeraAPI.Authentication;

namespace RenmeraAPI.Controllers
{
    [Route("api/v1/auth")]
    public class AuthController : RenmeraController
    {
        private readonly UserAuthentication userAuthentication;

        public AuthController(UserAuthentication userAuthentication)
        {
            this.userAuthentication = userAuthentication;
        }

        /// <summary>
        /// The OAuth password grant: a bearer token for a staff member's user name and password.
        /// </summary>
        [HttpPost, AllowAnonymous]
        public ActionResult SignIn([FromForm(Name = "grant_type")] string grantType, [FromForm] string username, [FromForm] string password)
        {
            // grant_type is compared exactly, so Password in another case counts as unsupported.
            if (grantType != "password")
            {
                return BadRequest(new { error = "unsupported_grant_type" });
            }
            if (!userAuthentication.IsPasswordValid(username, password))
            {
                return BadRequest(new { error = "invalid_grant" });
            }

            // The token carries only the user name as its Name claim, which other controllers read
            // back as User.Identity.Name.
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, BearerTokenDefaults.AuthenticationScheme);
            return SignIn(new ClaimsPrincipal(identity), BearerTokenDefaults.AuthenticationScheme);
        }
    }
}
