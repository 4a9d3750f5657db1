/*
 * Task of a work slip: a name, a selected flag and its TaskType.
 */
namespace TorriLix.Data;

public class WorkTask
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public bool Selected { get; set; }
    public TaskType TaskType { get; set; }
}
