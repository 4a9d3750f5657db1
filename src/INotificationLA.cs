/*
 * Declares listing all notifications and saving one, reporting the outcome as a bool.
 */
using TorriLix.Data;
using System.Collections.Generic;

namespace TorriLix.Repository.Controllers;

public interface INotificationLA
{
    IList<Notification> GetNotifications();

    bool SaveNotification(Notification notification);
}
