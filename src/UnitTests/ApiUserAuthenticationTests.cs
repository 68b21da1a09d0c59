/*
 * Tests ApiUserAuthentication over a mocked SuperplusDB holding five API access rows and two staff
 * rows. Each test calls SetUser first, which selects an access row by user name and key. The tests
 * then check ApiAccess, OtpRequired, OTP generation and validation, and the formatted mobile phone
 * read after that selection. Tests that change data also verify that SaveChanges was called
 * exactly once.
 */
using EF6Model.Superplus;
using EntityFrameworkMock;
using System;
using System.Data.Entity;
using Moq;
using System.Linq;
using Xunit;
using RenmeraAPI.Authentication;

namespace UnitTests
{
    public class ApiUserAuthenticationTests
    {
        private readonly DbContextMock<SuperplusDB> mockContext;
        private readonly DbSetMock<STAFF_API_ACCESS> mockStaffApiAccess;

        public ApiUserAuthenticationTests()
        {
            // These rows sit in the STAFF set apart from the STAFF objects attached to the access
            // rows. Only these carry MOBILE_PHONE, so the phone tests can only get their numbers
            // from here, matched by STAFF_ID.
            var dummyStaff = new[]
            {
                new STAFF
                {
                    STAFF_ID = "4",
                    MOBILE_PHONE = "0400123456"
                },
                new STAFF
                {
                    STAFF_ID = "5",
                    MOBILE_PHONE = null
                }
            };
            mockContext = new DbContextMock<SuperplusDB>();
            mockStaffApiAccess = mockContext.CreateDbSetMock(x => x.STAFF_API_ACCESS, CreateDataset());
            mockContext.CreateDbSetMock(x => x.STAFF, dummyStaff);
        }

        /// <summary>
        /// The rows cover OTP required (1), not required (2), required with a code expired five
        /// minutes ago (3), required with a code still valid for four minutes (4) and disabled
        /// thirty days ago (5). Rows 3 and 4 share the user name USER3 and differ only by key.
        /// </summary>
        private STAFF_API_ACCESS[] CreateDataset()
        {
            return new[]
            {
                new STAFF_API_ACCESS
                {
                    ID = 1,
                    STAFF_ID = "1",
                    STAFF = new STAFF{STAFF_ID = "1", USER_NAME = "USER1"},
                    API_KEY = "KEY1",
                    OTP_REQUIRED = "Y"
                },
                new STAFF_API_ACCESS
                {
                    ID = 2,
                    STAFF_ID = "2",
                    STAFF = new STAFF{STAFF_ID = "2", USER_NAME = "USER2"},
                    API_KEY = "KEY2",
                    OTP_REQUIRED = "N"
                },
                new STAFF_API_ACCESS
                {
                    ID = 3,
                    STAFF_ID = "3",
                    STAFF = new STAFF{STAFF_ID = "3", USER_NAME = "USER3"},
                    API_KEY = "KEY3",
                    OTP_REQUIRED = "Y",
                    OTP_CODE = "123456",
                    OTP_EXPIRY = DateTime.Now - TimeSpan.FromMinutes(5)
                },
                new STAFF_API_ACCESS
                {
                    ID = 4,
                    STAFF_ID = "4",
                    STAFF = new STAFF{STAFF_ID = "4", USER_NAME = "USER3"},
                    API_KEY = "KEY4",
                    OTP_REQUIRED = "Y",
                    OTP_CODE = "123456",
                    OTP_EXPIRY = DateTime.Now + TimeSpan.FromMinutes(4)
                },
                new STAFF_API_ACCESS
                {
                    ID = 5,
                    STAFF_ID = "5",
                    STAFF = new STAFF{STAFF_ID = "5", USER_NAME = "USER5"},
                    API_KEY = "KEY5",
                    OTP_REQUIRED = "N",
                    DATE_DISABLED = DateTime.Now - TimeSpan.FromDays(30)
                }
            };
        }

        [Fact]
        public void TestApiUserAuthenticationDisabled()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);

            // USER5 has a valid key but a DATE_DISABLED in the past, so access is expected to be
            // refused.
            authentication.SetUser("USER5", "KEY5");

            // Verify
            Assert.False(authentication.ApiAccess, "Record is disabled, so false here");
        }

        [Fact]
        public void TestApiUserAuthenticationInvalid()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);

            // USER1's key is KEY1, so any other key must deny access even though the user exists.
            authentication.SetUser("USER1", "123");

            // Verify
            Assert.False(authentication.ApiAccess, "Invalid API Key so user ApiAccess is false");
        }

        [Fact]
        public void TestApiUserAuthenticationValidOTPRequired()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);

            authentication.SetUser("USER1", "KEY1");

            // Verify
            Assert.True(authentication.ApiAccess, "Valid API Key so user ApiAccess is true");
            Assert.True(authentication.OtpRequired, "OTP Code is required");
        }

        [Fact]
        public void TestApiUserAuthenticationValidNoOTP()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);

            authentication.SetUser("USER2", "KEY2");

            // Verify
            Assert.True(authentication.ApiAccess, "Valid API Key so user ApiAccess is true");
            Assert.False(authentication.OtpRequired, "OTP Code is NOT required");
        }

        [Fact]
        public void TestApiUserAuthenticationValidNoOTPLowercaseUsername()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);

            // Because lowercase "user2" still matches USER2, the user-name comparison is expected
            // to ignore case.
            authentication.SetUser("user2", "KEY2");

            // Verify
            Assert.True(authentication.ApiAccess, "Valid API Key so user ApiAccess is true");
            Assert.False(authentication.OtpRequired, "OTP Code is NOT required");
        }

        [Fact]
        public void TestGenerateOtpCode()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);
            authentication.SetUser("USER1", "KEY1");

            var otpCode = authentication.GenerateOtpCode();

            Assert.Equal(6, otpCode.Length);
            Assert.True(int.TryParse(otpCode, out _), "OTP code is a number");
            // First() is row ID 1, the USER1 row picked by SetUser, so the generated code and an
            // expiry later than now are expected to be written onto that row.
            Assert.Equal(mockStaffApiAccess.Object.First().OTP_CODE, otpCode);
            Assert.True(mockStaffApiAccess.Object.First().OTP_EXPIRY > DateTime.Now, "OTP expiry has been set to a future value");
            mockContext.Verify(x => x.SaveChanges(), Times.Once);
        }

        [Fact]
        public void TestValidateOtpCodeCodeExpired()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);
            // KEY3 selects row 3, whose expiry passed five minutes ago, so a matching code still
            // fails.
            authentication.SetUser("USER3", "KEY3");

            var otpValid = authentication.ValidateOtpCode("123456");

            Assert.False(otpValid, "Should be false as Key has expired");
        }
        [Fact]
        public void TestValidateOtpCodeSuccess()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);
            // KEY4 selects row 4, which has four minutes left. A successful check is expected to
            // clear OTP_CODE, set OTP_REQUIRED to "N" on the row and update the in-memory
            // OtpRequired flag.
            authentication.SetUser("USER3", "KEY4");

            var otpValid = authentication.ValidateOtpCode("123456");

            Assert.True(otpValid);
            Assert.Equal("N", mockStaffApiAccess.Object.Where(a => a.STAFF_ID == "4").Select(a => a.OTP_REQUIRED).Single());
            Assert.False(authentication.OtpRequired);
            Assert.Null(mockStaffApiAccess.Object.Where(a => a.STAFF_ID == "4").Select(a => a.OTP_CODE).Single());
            mockContext.Verify(x => x.SaveChanges(), Times.Once);
        }
        [Fact]
        public void GetUserMobilePhone()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);
            authentication.SetUser("USER3", "KEY4");

            var mobilePhone = authentication.UserMobilePhone;

            // Staff 4 holds 0400123456, and the expected 61400123456 shows the leading 0 replaced
            // by 61.
            Assert.Equal("61400123456", mobilePhone);
        }

        [Fact]
        public void GetUserMobilePhoneNull()
        {
            ApiUserAuthentication authentication = new ApiUserAuthentication(mockContext.Object);
            authentication.SetUser("USER5", "KEY5");

            var mobilePhone = authentication.UserMobilePhone;

            // Staff 5 has no mobile phone, so the property is expected to pass null through.
            Assert.Null(mobilePhone);
        }
    }
}
