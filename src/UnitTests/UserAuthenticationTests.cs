/*
 * Tests UserAuthentication.IsPasswordValid, which fetches a stored hash through IAuthQuery and
 * checks the password against it through IPassword, with both replaced by Moq mocks. When no hash
 * exists for the user, the result must be false and a fixed string must still be hashed exactly
 * once.
 */
using Microsoft.Extensions.Logging;
using Moq;
using Moq.Language.Flow;
using System;
using Xunit;
using RenmeraAPI.Authentication;
using RenmeraAPI.Providers.Database;
using Renmera.Encryption;

namespace UnitTests
{
    public class UserAuthenticationTests
    {
        private readonly Mock<IAuthQuery> mockAuthQuery;
        private readonly Mock<IPassword> mockPassword;

        private const string testUser = "TestUser";
        private const string testPassword = "TestPassword";
        /// <summary>
        /// The tests never parse this value; the mocked VerifyPassword only matches it by equality
        /// with what GetPasswordHash returns.
        /// </summary>
        private const string hashFromDB = "PBKDF2-HMAC-SHA-512:100000:SALT_PLACEHOLDER:HASH_PLACEHOLDER";

        public UserAuthenticationTests()
        {
            mockAuthQuery = new Mock<IAuthQuery>();
            mockPassword = new Mock<IPassword>();
        }

        [Fact]
        public void TestHashIsRunOnUserNotExists()
        {
            // A lambda is used here because Moq's Returns(null) is ambiguous between its value and
            // function overloads.
            mockAuthQuery.Setup(x => x.GetPasswordHash(testUser)).Returns(() => null);
            mockPassword.Setup(x => x.HashPassword("this is a random string")).Returns("Working fine");

            var obj = new UserAuthentication(mockAuthQuery.Object, mockPassword.Object);
            bool results = obj.IsPasswordValid(testUser, testPassword);

            mockAuthQuery.Verify(x => x.GetPasswordHash(testUser), Times.Once);
            // The exact literal matters: the test fails unless the provider hashes this same
            // string exactly once for a missing user.
            mockPassword.Verify(x => x.HashPassword("this is a random string"), Times.Once);
            Assert.False(results);
        }

        [Fact]
        public void TestValidUserValidPassword()
        {
            mockAuthQuery.Setup(x => x.GetPasswordHash(testUser)).Returns(hashFromDB);
            // Only this hash and password pair is set up, so the result is true only if the
            // provider passes the stored hash and the given password in this order.
            mockPassword.Setup(x => x.VerifyPassword(hashFromDB, testPassword)).Returns(true);

            var obj = new UserAuthentication(mockAuthQuery.Object, mockPassword.Object);
            bool results = obj.IsPasswordValid(testUser, testPassword);

            Assert.True(results);
        }

        [Fact]
        public void TestValidUserInvalidPassword()
        {
            mockAuthQuery.Setup(x => x.GetPasswordHash(testUser)).Returns(hashFromDB);
            mockPassword.Setup(x => x.VerifyPassword(hashFromDB, testPassword)).Returns(false);

            var obj = new UserAuthentication(mockAuthQuery.Object, mockPassword.Object);
            bool results = obj.IsPasswordValid(testUser, testPassword);

            Assert.False(results);
        }
    }
}
