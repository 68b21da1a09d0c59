namespace RenmeraAPI.WebSocketsClient
{
    public enum AuthStatus
    {
        Ok,
        OtpRequired,
        Failed
    }

    /// <summary>The outcome of checking a sign-in request; an OTP code goes with the mobile number to text it to.</summary>
    public class AuthResult
    {
        public AuthStatus Status { get; set; }
        public string OtpCode { get; set; }
        public string MobileNumber { get; set; }
    }
}
