/*
 * One time entry of an employee on a slip, with date, start and end. TotalHours is a separate
 * stored value, not worked out from start and end here.
 */
namespace TorriLix.Data;

public class WorkTime
{
    public int Id { get; set; }
    public int WorkSlipId { get; set; }
    public int EmployeId { get; set; }
    public string EmployeName { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
    public double TotalHours { get; set; }
}
