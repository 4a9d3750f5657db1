/*
 * Lists active notifications and saves one, either inserting it when its Id is 0 or copying its
 * read and active flags onto the stored record.
 */
using TorriLix.Data;
using TorriLix.Repository.Context;

namespace TorriLix.Repository.Controllers
{
    public class NotificationLA : INotificationLA
    {
        VelroRenContext _context;
        public NotificationLA(VelroRenContext context)
        {
            _context = context;
        }

        public IList<Notification> GetNotifications()
        {
            try
            {
                return _context.Notifications.Where(x => x.Active).ToList();
            }
            catch
            {
                // Any failure while querying yields an empty list instead of an exception.
                return [];
            }
        }

        public bool SaveNotification(Notification notification)
        {
            if (notification.Id == 0)
            {
                _context.Notifications.Add(notification);
            }
            else
            {
                // An unknown id changes nothing here, so SaveChanges writes no row from this call
                // and false is returned.
                var dbNotification = _context.Notifications.Find(notification.Id);
                if (dbNotification != null)
                {
                    dbNotification.MarkedAsRead = notification.MarkedAsRead;
                    dbNotification.Active = notification.Active;
                }
            }

            return _context.SaveChanges() > 0;
        }
    }
}
