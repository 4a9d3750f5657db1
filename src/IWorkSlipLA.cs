/*
 * Declares work slip operations: fetching and saving slips, moving them between statuses, and
 * listing or searching them by status and date range. It also covers deleting slips and their head
 * or engine parts, recording an employee's work times on a slip, and turning a slip plus an engine
 * number into a rebuilt engine.
 */
using TorriLix.Data;
using TorriLix.Repository.ViewModels;
using System;
using System.Collections.Generic;

namespace TorriLix.Repository.Controllers;

public interface IWorkSlipLA
{
    WorkSlip GetWorkSlip(int? id);
    WorkSlip SaveWorkSlip(WorkSlip workSlip);
    bool SendWorkSlipTo(int workSlipId, WorkSlipStatus status);
    IEnumerable<WorkSlipAvailableStatus> GetWorkSlipAvailableStatus();
    IEnumerable<Employe> GetAvailableEmployes();
    IList<WorkSlip> GetWorkSlips(WorkSlipStatus? status = null);
    IList<WorkSlip> SearchWorkSlips(WorkSlipStatus[] statuses, DateTime startDate, DateTime endDate);
    bool DeleteWorkSlip(int id);
    bool MarkWorkSlipAsImportant(int id);
    RebuiltEngine ConvertIntoRebuiltEngine(WorkSlip slip, string noEngine);
    IList<WorkTime> SaveWorkTimes(int workSlipId, int employeId, IList<WorkTime> workTimes);
    WorkTime GetWorkTime(int workTimeId);
    bool DeleteWorkTime(int workTimeId);
    bool DeleteHeadSlipPart(int id);
    bool DeleteEngineSlipPart(int id);
}
