using System;
using System.Linq;
using System.Security.Cryptography;
using EF6Model.Superplus;

namespace RenmeraAPI.Authentication
{
    /// <summary>
    /// A gateway user's API access (STAFF_API_ACCESS) and its one-time codes.
    /// </summary>
    public class ApiUserAuthentication : IApiUserAuthentication
    {
        private const int OtpMinutes = 5;

        private readonly SuperplusDB superplus;
        private STAFF_API_ACCESS access;

        public ApiUserAuthentication(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        public bool ApiAccess => access != null;
        public bool OtpRequired => access?.OTP_REQUIRED == "Y";

        /// <summary>
        /// The user's mobile number in international form (a leading 0 becomes 61), or null.
        /// </summary>
        public string UserMobilePhone
        {
            get
            {
                string staffId = access?.STAFF_ID;
                string mobile = superplus.STAFF.Where(s => s.STAFF_ID == staffId).Select(s => s.MOBILE_PHONE).FirstOrDefault();
                return mobile != null && mobile.StartsWith("0") ? "61" + mobile.Substring(1) : mobile;
            }
        }

        /// <summary>
        /// Finds the access record of the user name (in any case) with the API key, unless it is disabled.
        /// </summary>
        public void SetUser(string userName, string apiKey)
        {
            access = superplus.STAFF_API_ACCESS.FirstOrDefault(a =>
                a.STAFF.USER_NAME.ToUpper() == userName.ToUpper() && a.API_KEY == apiKey && a.DATE_DISABLED == null);
        }

        /// <summary>
        /// Stores a new six-digit code on the user's record, valid for five minutes, and returns it.
        /// </summary>
        public string GenerateOtpCode()
        {
            access.OTP_CODE = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            access.OTP_EXPIRY = DateTime.Now.AddMinutes(OtpMinutes);
            superplus.SaveChanges();
            return access.OTP_CODE;
        }

        /// <summary>
        /// True when the code is the user's unexpired one; it is then cleared and no longer required.
        /// </summary>
        public bool ValidateOtpCode(string otpCode)
        {
            if (access.OTP_CODE != otpCode || !(access.OTP_EXPIRY > DateTime.Now))
            {
                return false;
            }

            access.OTP_REQUIRED = "N";
            access.OTP_CODE = null;
            superplus.SaveChanges();
            return true;
        }
    }
}
