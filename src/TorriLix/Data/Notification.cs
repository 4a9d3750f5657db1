/*
 * Notice about a work slip that stores the slip id and a copy of the customer name. A new instance
 * starts unread and active, stamped with the local time.
 */
namespace TorriLix.Data;

public class Notification
{
    public int Id { get; set; }
    public int SlipId { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public DateTime NotificationDate { get; set; } = DateTime.Now;
    public bool MarkedAsRead { get; set; }
    public bool Active { get; set; } = true;
}
