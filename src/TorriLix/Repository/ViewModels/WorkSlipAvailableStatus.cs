/*
 * Pairs a WorkSlipStatus with a name string that defaults to empty.
 */
using TorriLix.Data;

namespace TorriLix.Repository.ViewModels;

public class WorkSlipAvailableStatus
{
    public string Name { get; set; } = string.Empty;
    public WorkSlipStatus Status { get; set; }
}
