using Renmera.Encryption;
using RenmeraAPI.Providers.Database;

namespace RenmeraAPI.Authentication
{
    public class UserAuthentication
    {
        private readonly IAuthQuery authQuery;
        private readonly IPassword password;

        public UserAuthentication(IAuthQuery authQuery, IPassword password)
        {
            this.authQuery = authQuery;
            this.password = password;
        }

        /// <summary>
        /// Whether the password matches the user's stored hash. An unknown user still costs one hash,
        /// so that the answer takes as long as for a known one.
        /// </summary>
        public bool IsPasswordValid(string userName, string userPassword)
        {
            string hash = authQuery.GetPasswordHash(userName);
            if (hash == null)
            {
                password.HashPassword("this is a random string");
                return false;
            }

            return password.VerifyPassword(hash, userPassword);
        }
    }
}
