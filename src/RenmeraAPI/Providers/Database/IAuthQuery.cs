/*
 * Declares the lookup of a user's stored password hash by user name.
 */
namespace RenmeraAPI.Providers.Database
{
    public interface IAuthQuery
    {
        string GetPasswordHash(string userName);
    }
}
