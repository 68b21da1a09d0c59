using System.Linq;
using EF6Model.Superplus;

namespace RenmeraAPI.Providers.Database
{
    public class AuthQuery : IAuthQuery
    {
        private readonly SuperplusDB superplus;

        public AuthQuery(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        /// <summary>
        /// The password hash of the active staff member with the user name (in any case), or null.
        /// </summary>
        public string GetPasswordHash(string userName)
        {
            return superplus.STAFF
                .Where(s => s.USER_NAME.ToUpper() == userName.ToUpper() && s.IS_ACTIVE == "Y")
                .Select(s => s.PASSWORD_HASH)
                .FirstOrDefault();
        }
    }
}
