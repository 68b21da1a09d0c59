using Moq;
using Moq.Language.Flow;
using System;
using Xunit;
using RenmeraAPI.Configuration;
using RenmeraAPI.Providers.DataObjects;

namespace UnitTests
{
    public class RenmeraClientConfigurationProviderTests
    {
        private readonly Mock<IClientConfiguration> mockClientConfiguration;

        public RenmeraClientConfigurationProviderTests()
        {
            mockClientConfiguration = new Mock<IClientConfiguration>();
            // These are defaults shared by every test. A test that calls Setup again for the same
            // property replaces the earlier value, since Moq uses the latest matching setup.
            mockClientConfiguration.Setup(m => m.ClinicalServicePort).Returns("1121");
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"Server1:C:\Renmera\Superplus");
            // The mixed casing in these values lets the tests check that the whole returned path
            // is lower-cased, not just its host part.
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"SerVer1:C:\renmeRa\clinpLus");
            mockClientConfiguration.Setup(m => m.CrsServicePort).Returns("2241");
            mockClientConfiguration.Setup(m => m.HiServicePort).Returns("3361");
            mockClientConfiguration.Setup(m => m.DatabasePassword).Returns("Password1");
            mockClientConfiguration.Setup(m => m.DatabaseUser).Returns("RENMERA_SYSTEM");
        }

        [Fact]
        public void TestGetClientConfigurationFields()
        {
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            // Both the argument and the configured values carry upper-case letters, yet every
            // expected path and URL below is fully lower case.
            var results = obj.GetClientConfiguration("SERVER1");

            Assert.Equal(@"server1:c:\renmera\superplus", results.SuperplusPath);
            Assert.Equal(@"server1:c:\renmera\clinplus", results.ClinplusPath);
            Assert.Equal("Password1", results.DatabasePassword);
            Assert.Equal("RENMERA_SYSTEM", results.DatabaseUsername);
            // Each URL is the fixed prefix, the lower-cased host, a colon and the matching port;
            // for example "SERVER1" with port 1121 gives the value asserted here.
            Assert.Equal(@"http:\\server1:1121", results.ClinicalServiceUrl);
            Assert.Equal(@"http:\\server1:2241",results.CrsAppServerUrl);
            Assert.Equal(@"http:\\server1:3361", results.HiServiceUrl);
        }

        [Fact]
        public void TestGetClientConfigurationLocalhostMatch()
        {
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"localhost:C:\Renmera\Superplus");
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"localhost:C:\Renmera\clinplus");
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            // Here the requested host differs from the configured one, so the leading localhost in
            // both paths must be replaced by server311.
            var results = obj.GetClientConfiguration("SERVER311");

            Assert.Equal(@"server311:c:\renmera\superplus", results.SuperplusPath);
            Assert.Equal(@"server311:c:\renmera\clinplus", results.ClinplusPath);
        }

        [Fact]
        public void TestGetClientConfigurationLocalhostTwice()
        {
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"localhost:C:\Renmera\LocalHost\Superplus");
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"localhost:C:\Renmera\LocalHost\clinplus");
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            // localhost appears twice in each path, but only the leading host is replaced; the
            // folder of the same name stays, only lower-cased.
            var results = obj.GetClientConfiguration("SERVER311");

            Assert.Equal(@"server311:c:\renmera\localhost\superplus", results.SuperplusPath);
            Assert.Equal(@"server311:c:\renmera\localhost\clinplus", results.ClinplusPath);
        }
        [Fact]
        public void TestGetClientConfiguration127001Match()
        {
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"127.0.0.1:C:\Renmera\Superplus");
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"127.0.0.1:C:\Renmera\clinplus");
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            var results = obj.GetClientConfiguration("SERVER311");

            Assert.Equal(@"server311:c:\renmera\superplus", results.SuperplusPath);
            Assert.Equal(@"server311:c:\renmera\clinplus", results.ClinplusPath);
        }

        [Fact]
        public void TestGetClientConfiguration127001Twice()
        {
            // This repeats the localhost case with the loopback address, again also used as a
            // folder, to check that only the leading occurrence is swapped.
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"127.0.0.1:C:\Renmera\127.0.0.1\Superplus");
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"127.0.0.1:C:\Renmera\127.0.0.1\clinplus");
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            var results = obj.GetClientConfiguration("SERVER311");

            Assert.Equal(@"server311:c:\renmera\127.0.0.1\superplus", results.SuperplusPath);
            Assert.Equal(@"server311:c:\renmera\127.0.0.1\clinplus", results.ClinplusPath);
        }

        [Fact]
        public void TestGetClientConfigurationLocalNotAtStart()
        {
            mockClientConfiguration.Setup(m => m.SuperplusDbPath).Returns(@"Server1:C:\Renmera\127.0.0.1\Superplus");
            mockClientConfiguration.Setup(m => m.ClinplusDbPath).Returns(@"Server1:C:\Renmera\localhost\clinplus");
            IRenmeraClientConfigurationProvider obj = new RenmeraClientConfigurationProvider(mockClientConfiguration.Object);

            var results = obj.GetClientConfiguration("SERVER311");

            Assert.Equal(@"server1:c:\renmera\127.0.0.1\superplus", results.SuperplusPath);
            Assert.Equal(@"server1:c:\renmera\localhost\clinplus", results.ClinplusPath);
        }
    }
}
