/*
 * API access checks for one user: SetUser finds the access record, and the other members then read
 * and update it.
 */
namespace RenmeraAPI.Authentication
{
    public interface IApiUserAuthentication
    {
        bool ApiAccess { get; }
        bool OtpRequired { get; }
        string UserMobilePhone { get; }
        void SetUser(string userName, string apiKey);
        string GenerateOtpCode();
        bool ValidateOtpCode(string otpCode);
    }
}
