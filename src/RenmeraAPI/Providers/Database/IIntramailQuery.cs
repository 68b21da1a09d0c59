/*
 * Declares the count of a receiver's unread internal mails.
 */
namespace RenmeraAPI.Providers.Database
{
    public interface IIntramailQuery
    {
        int GetUnreadIntramailCount(string receiverName);
    }
}
