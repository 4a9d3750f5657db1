/*
 * Work slip holding customer and vehicle details, casting numbers, free-text problem, notes and
 * extra work, status, active and important flags, and five child lists: categories, tasks, head
 * parts, engine parts and work hours. Strings without ? default to empty, and every list starts
 * empty, so a new slip holds no null there. CompletedDate stays null until set. WorkSlipDate is
 * kept apart from CreatedOn.
 */
namespace TorriLix.Data;

public class WorkSlip
{
    public int Id { get; set; }
    public string? Customer { get; set; }
    public string? CustomerPhone { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime WorkSlipDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    public string? HeadCastingNumber { get; set; }
    public string? BlockCastingNumber { get; set; }
    public string? CrankCastingNumber { get; set; }
    public string? EngineOrVehiculeInfos { get; set; }
    public string Problem { get; set; } = string.Empty;
    public string OtherTasksInfos { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
    public string OtherEmployeTaskInfos { get; set; } = string.Empty;
    public WorkSlipStatus Status { get; set; }
    public bool Active { get; set; }
    public bool MarkedAsImportant { get; set; }
    public List<SlipCategory> SlipCategories { get; set; } = [];
    public List<WorkTask> Tasks { get; set; } = [];
    public List<HeadSlipPart> CylinderHeadParts { get; set; } = [];
    public List<EngineSlipPart> EngineParts { get; set; } = [];
    public List<WorkTime> WorkHours { get; set; } = [];
}
