/*
 * Counts a receiver's unread, undeleted internal mails by joining the recipient rows to the mail
 * rows.
 */
using System.Linq;
using EF6Model.Superplus;

namespace RenmeraAPI.Providers.Database
{
    public class IntramailQuery : IIntramailQuery
    {
        private readonly SuperplusDB superplus;

        public IntramailQuery(SuperplusDB superplus)
        {
            this.superplus = superplus;
        }

        /// <summary>
        /// The number of unread, undeleted mails addressed to the receiver (in any case).
        /// </summary>
        public int GetUnreadIntramailCount(string receiverName)
        {
            // A null receiverName throws here.
            string receiver = receiverName.ToUpper();
            // Each RECEIVER_NAME is upper-cased and compared with the upper-cased receiver. The
            // join drops recipient rows whose mail is marked deleted as a whole, even when the
            // recipient row itself is unread and undeleted.
            return superplus.MAIL_TO
                .Where(m => m.RECEIVER_NAME.ToUpper() == receiver && m.HAS_BEEN_READ == "N" && m.MARKED_AS_DELETED == "N")
                .Join(superplus.INTRAMAIL.Where(i => i.MARKED_AS_DELETED == "N"), m => m.MAIL_ID, i => i.MAIL_ID, (m, i) => m)
                .Count();
        }
    }
}
