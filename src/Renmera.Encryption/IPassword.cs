/*
 * Makes stored password hashes and checks a password against a stored hash.
 */
namespace Renmera.Encryption
{
    public interface IPassword
    {
        string HashPassword(string password);
        bool VerifyPassword(string hash, string password);
    }
}
