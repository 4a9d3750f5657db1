/*
 * Rebuilt engine record: identifying numbers, customer, free-text builders and work time,
 * completion and delivery dates, an active flag and its part list. The part list starts empty,
 * never null.
 */
namespace TorriLix.Data;

public class RebuiltEngine
{
    public int Id { get; set; }
    public string? EngineNo { get; set; }
    public string? Customer { get; set; }
    public string? Model { get; set; }
    public string? HeadNo { get; set; }
    public string? CrankNo { get; set; }
    public string? Notes { get; set; }
    public string? Builders { get; set; }
    public string? WorkTime { get; set; }
    public DateTime CompletedDate { get; set; }
    public DateTime DeliveryDate { get; set; }
    public bool Active { get; set; }
    public List<RebuiltEnginePart> Parts { get; set; } = [];
}
