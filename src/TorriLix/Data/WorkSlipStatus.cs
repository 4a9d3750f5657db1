/*
 * Slip statuses, each with a French Display name that GetDisplayName reads back; the export test
 * expects WorkInProgress to appear as Travaux en cours.
 */
using System.ComponentModel.DataAnnotations;

namespace TorriLix.Data;

public enum WorkSlipStatus
{
    [Display(Name = "Travaux à venir")]
    WorkInIncoming,
    [Display(Name = "Travaux en attente")]
    WorkInWaiting,
    [Display(Name = "Travaux en cours")]
    WorkInProgress,
    [Display(Name = "Travaux terminés")]
    WorkCompleted,
    [Display(Name = "Soumissions diverses")]
    DiversSlip
}
