using EF6Model.Superplus;
using EntityFrameworkMock;
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using Xunit;
using RenmeraAPI.Providers.Database;

namespace UnitTests.EFUnitTests.Superplus
{
    public class IntramailQueryTests
    {
        private readonly INTRAMAIL[] intramail;
        private readonly MAIL_TO[] mailTo;
        private readonly DbContextMock<SuperplusDB> mockContext;
        private readonly DbSetMock<INTRAMAIL> intramailMock;
        private readonly DbSetMock<MAIL_TO> mailToMock;

        public IntramailQueryTests()
        {
            intramail = new INTRAMAIL[]
            {
                new INTRAMAIL
                {
                    MAIL_ID = 1,
                    MESG = "Test message 1",
                    SENDER_NAME = "SENDER1",
                    SUBJECT = "Test Subject 1",
                    MESG_CREATE_TIME = new DateTime(2019, 7, 10, 14, 45, 0),
                    LINKED_PATIENT_ID = 1234,
                    IS_IN_PATIENT_HISTORY = "N",
                    MARKED_AS_DELETED = "N"
                },
                new INTRAMAIL
                {
                    MAIL_ID = 2,
                    MESG = "Test message 2",
                    SENDER_NAME = "SENDER2",
                    SUBJECT = "Test Subject 2",
                    MESG_CREATE_TIME = new DateTime(2019, 7, 11, 14, 45, 0),
                    LINKED_PATIENT_ID = 1236,
                    IS_IN_PATIENT_HISTORY = "Y",
                    MARKED_AS_DELETED = "N"
                },
                new INTRAMAIL
                {
                    MAIL_ID = 3,
                    MESG = "Test message 3",
                    SENDER_NAME = "SENDER3",
                    SUBJECT = "Test Subject 3",
                    MESG_CREATE_TIME = new DateTime(2019, 7, 8, 14, 45, 0),
                    LINKED_PATIENT_ID = 1234,
                    IS_IN_PATIENT_HISTORY = "N",
                    MARKED_AS_DELETED = "Y"
                }
            };

            mailTo = new MAIL_TO[]
            {
                new MAIL_TO
                {
                    MAIL_ID = 1,
                    RECEIVER_NAME = "RX1",
                    HAS_BEEN_READ = "N",
                    MARKED_AS_DELETED = "N"
                },
                new MAIL_TO
                {
                    MAIL_ID = 2,
                    RECEIVER_NAME = "RX1",
                    HAS_BEEN_READ = "Y",
                    MARKED_AS_DELETED = "N"
                },
                new MAIL_TO
                {
                    MAIL_ID = 2,
                    RECEIVER_NAME = "RX2",
                    HAS_BEEN_READ = "Y",
                    MARKED_AS_DELETED = "N"
                },
                new MAIL_TO
                {
                    MAIL_ID = 3,
                    RECEIVER_NAME = "RX2",
                    HAS_BEEN_READ = "N",
                    MARKED_AS_DELETED = "Y"
                }
            };

            mockContext = new DbContextMock<SuperplusDB>("fake connection string");
            intramailMock = mockContext.CreateDbSetMock(x => x.INTRAMAIL, intramail);
            mailToMock = mockContext.CreateDbSetMock(x => x.MAIL_TO, mailTo);
        }

        [Fact]
        public void GetUnreadIntramailTestUnread()
        {
            IntramailQuery target = new IntramailQuery(mockContext.Object);

            int result = target.GetUnreadIntramailCount("Rx1");
            Assert.Equal(1, result);
        }

        [Fact]
        public void GetUnreadIntramailTestNoUnread()
        {
            IntramailQuery target = new IntramailQuery(mockContext.Object);

            int result = target.GetUnreadIntramailCount("Rx2");
            Assert.Equal(0, result);
        }
    }
}
