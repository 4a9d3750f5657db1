/*
 * Declares rebuilt engine operations: fetching one by optional id, saving it and getting an engine
 * back, listing all or by date range, and deleting engines or single parts.
 */
using TorriLix.Data;
using System;
using System.Collections.Generic;

namespace TorriLix.Repository.Controllers;

public interface IRebuiltEngineLA
{
    RebuiltEngine GetRebuiltEngine(int? engineId = null);
    RebuiltEngine SaveRebuiltEngine(RebuiltEngine engine);
    IList<RebuiltEngine> GetRebuiltEngines();
    IList<RebuiltEngine> GetRebuiltEngines(DateTime startDate, DateTime endDate);
    bool DeleteRebuiltEngine(int id);
    bool DeleteRebuiltEnginePart(int id);
}
