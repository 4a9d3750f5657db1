/*
 * Tests WorkSlipLA against a real database, each call in its own context so every reload reads
 * stored state. StoreSlip saves a default template with a customer set and any changes a test
 * adds. Checklists reduces a slip to the counts of its four default lists. The tests cover
 * defaults, reloads, unknown ids, completion notices, list order and filters, search by status and
 * date, status moves and flags, time entries, part deletion and conversion into a rebuilt engine.
 */
using TorriLix.Data;
using TorriLix.Repository.Controllers;

namespace TorriLix.Repository.Tests;

public class WorkSlipTests : DatabaseTest
{
    /// <summary>
    /// fill may be null. It runs after the customer is set and before the save, so dates, status or
    /// lists it changes are part of the first save.
    /// </summary>
    private int StoreSlip(Action<WorkSlip>? fill = null)
    {
        var slip = Slips(la => la.GetWorkSlip(null));
        slip.Customer = "Garage Tremblay";
        fill?.Invoke(slip);
        return Slips(la => la.SaveWorkSlip(slip).Id);
    }

    /// <summary>
    /// Counts in the order categories, tasks, head parts, engine parts; a new template gives (7,
    /// 10, 5, 26).
    /// </summary>
    private static (int, int, int, int) Checklists(WorkSlip slip) =>
        (slip.SlipCategories.Count, slip.Tasks.Count, slip.CylinderHeadParts.Count, slip.EngineParts.Count);

    [Fact]
    public void NewSlipHasDefaultChecklistsAndIsSavedWithoutUnnamedParts()
    {
        var slip = Slips(la => la.GetWorkSlip(null));
        // A new slip starts as WorkInIncoming and active, with WorkSlipDate equal to CreatedOn.
        Assert.Equal((WorkSlipStatus.WorkInIncoming, true, slip.CreatedOn), (slip.Status, slip.Active, slip.WorkSlipDate));
        Assert.Equal((7, 10, 5, 26), Checklists(slip));
        slip.Customer = "Garage Tremblay";
        // Neither added part has a name, and the counts after reload stay the same, so unnamed
        // parts are not stored, even one with a quantity.
        slip.CylinderHeadParts.Add(new HeadSlipPart());
        slip.EngineParts.Add(new EngineSlipPart { Quantity = 1 });

        var id = Slips(la => la.SaveWorkSlip(slip).Id);

        var stored = Slips(la => la.GetWorkSlip(id));
        Assert.Equal("Garage Tremblay", stored.Customer);
        Assert.Equal((7, 10, 5, 26), Checklists(stored));
    }

    [Fact]
    public void StoredSlipIsLoadedWholeAndUpdated()
    {
        var id = StoreSlip();
        // Hours for employee 1 are logged after the first save, and GetWorkSlip then loads them
        // into WorkHours.
        Slips(la => la.SaveWorkTimes(id, 1, [new WorkTime { TotalHours = 2 }]));
        var slip = Slips(la => la.GetWorkSlip(id));
        Assert.Single(slip.WorkHours);
        slip.Customer = "Garage Roy";
        slip.SlipCategories.Single(c => c.Name == "Bloc").Selected = true;
        slip.CylinderHeadParts[1].Quantity = 16;
        slip.EngineParts.Add(new EngineSlipPart { Name = "Gasket", Quantity = 1 });
        slip.Status = WorkSlipStatus.WorkInProgress;
        // A completion date set while the status is WorkInProgress comes back null after the save.
        slip.CompletedDate = DateTime.Now;

        Slips(la => la.SaveWorkSlip(slip));

        var stored = Slips(la => la.GetWorkSlip(id));
        Assert.Equal(("Garage Roy", WorkSlipStatus.WorkInProgress, null), (stored.Customer, stored.Status, stored.CompletedDate));
        Assert.True(stored.SlipCategories.Single(c => c.Name == "Bloc").Selected);
        // The named Gasket raises the engine part count from 26 to 27.
        Assert.Equal((7, 10, 5, 27), Checklists(stored));
        Assert.Equal(("Guides", 16), (stored.CylinderHeadParts[1].Name, stored.CylinderHeadParts[1].Quantity));
        Assert.Equal("Gasket", stored.EngineParts[^1].Name);
    }

    [Fact]
    public void UnknownSlipFailsWithFrenchMessage()
    {
        // An unknown id makes GetWorkSlip throw NullReferenceException with this French message;
        // saving a slip whose id was never stored throws as well.
        var error = Assert.Throws<NullReferenceException>(() => Slips(la => la.GetWorkSlip(999)));
        Assert.Equal("Aucun WorkSlip retrouvé pour cet identifiant.", error.Message);
        Assert.Throws<NullReferenceException>(() => Slips(la => la.SaveWorkSlip(new WorkSlip { Id = 999 })));
    }

    [Fact]
    public void CompletingSlipFilesOneNoticeUntilItIsRead()
    {
        var id = StoreSlip();
        var slip = Slips(la => la.GetWorkSlip(id));
        slip.Status = WorkSlipStatus.WorkCompleted;
        slip.CompletedDate = DateTime.Now;
        // Saving the completed slip twice still leaves one notice.
        Slips(la => la.SaveWorkSlip(slip));
        Slips(la => la.SaveWorkSlip(slip));

        var notice = Assert.Single(Use(c => new NotificationLA(c).GetNotifications()));
        Assert.Equal((id, "Garage Tremblay", false), (notice.SlipId, notice.CustomerName, notice.MarkedAsRead));
        notice.MarkedAsRead = true;
        Assert.True(Use(c => new NotificationLA(c).SaveNotification(notice)));
        Assert.True(Assert.Single(Use(c => new NotificationLA(c).GetNotifications())).MarkedAsRead);
        notice.Active = false;
        Use(c => new NotificationLA(c).SaveNotification(notice));
        Assert.Empty(Use(c => new NotificationLA(c).GetNotifications()));
    }

    [Fact]
    public void ListsFilterAndOrderSlips()
    {
        var today = DateTime.Today;
        // The slips built here give these expected orders. All six undeleted slips are listed,
        // with the flagged one first. The deleted slip is missing from every list.
        var older = StoreSlip(s => s.WorkSlipDate = today.AddDays(-2));
        var newer = StoreSlip(s => s.WorkSlipDate = today.AddDays(-1));
        var flagged = StoreSlip(s => s.WorkSlipDate = today.AddDays(-3));
        var deleted = StoreSlip();
        // This slip has the older WorkSlipDate but the later CompletedDate.
        var completedLast = StoreSlip(s => { s.Status = WorkSlipStatus.WorkCompleted; s.WorkSlipDate = today.AddDays(-5); s.CompletedDate = today; });
        var completedFirst = StoreSlip(s => { s.Status = WorkSlipStatus.WorkCompleted; s.WorkSlipDate = today.AddDays(-4); s.CompletedDate = today.AddDays(-1); });
        Slips(la => la.MarkWorkSlipAsImportant(flagged));
        Slips(la => la.DeleteWorkSlip(deleted));
        // Ids 2 and 1 are inserted out of order.
        Use(c => { c.Employes.AddRange(new Employe { Id = 2, Name = "Marc" }, new Employe { Id = 1, Name = "Jean" }); return c.SaveChanges(); });

        var all = Slips(la => la.GetWorkSlips());
        Assert.Equal((6, flagged), (all.Count, all[0].Id));
        // The flagged slip, three days old, leads; after it come the one-day slip, then the
        // two-day slip, so the remaining slips are newest first.
        Assert.Equal([flagged, newer, older], Slips(la => la.GetWorkSlips(WorkSlipStatus.WorkInIncoming)).Select(x => x.Id));
        // The slip completed today comes before the one completed yesterday, although its
        // WorkSlipDate is older, so completed slips follow CompletedDate, newest first.
        Assert.Equal([completedLast, completedFirst], Slips(la => la.GetWorkSlips(WorkSlipStatus.WorkCompleted)).Select(x => x.Id));
        // The status list holds every enum value in declaration order.
        Assert.Equal(Enum.GetValues<WorkSlipStatus>(), Slips(la => la.GetWorkSlipAvailableStatus()).Select(x => x.Status));
        Assert.Equal([1, 2], Slips(la => la.GetAvailableEmployes()).Select(x => x.Id));
    }

    [Fact]
    public void SearchMatchesStatusesWithinInclusiveDates()
    {
        DateTime start = new(2026, 3, 1), end = new(2026, 3, 31);
        var first = StoreSlip(s => s.WorkSlipDate = start);
        var last = StoreSlip(s => { s.WorkSlipDate = end; s.Status = WorkSlipStatus.WorkInProgress; });
        // A day past the end is outside the range; the DiversSlip slip on the start date is
        // excluded by its status, so both bounds are inclusive.
        StoreSlip(s => s.WorkSlipDate = end.AddDays(1));
        StoreSlip(s => { s.WorkSlipDate = start; s.Status = WorkSlipStatus.DiversSlip; });

        var found = Slips(la => la.SearchWorkSlips([WorkSlipStatus.WorkInIncoming, WorkSlipStatus.WorkInProgress], start, end));

        // The slip on the later date is listed first.
        Assert.Equal([last, first], found.Select(x => x.Id));
        // An empty status list returns nothing, not every status.
        Assert.Empty(Slips(la => la.SearchWorkSlips([], start, end)));
    }

    [Fact]
    public void SlipIsMovedFlaggedAndDeleted()
    {
        var id = StoreSlip();
        Assert.True(Slips(la => la.SendWorkSlipTo(id, WorkSlipStatus.WorkInWaiting)));
        // An unknown id gives false here instead of an exception.
        Assert.False(Slips(la => la.SendWorkSlipTo(999, WorkSlipStatus.WorkInWaiting)));
        Slips(la => la.MarkWorkSlipAsImportant(id));
        Assert.True(Slips(la => la.GetWorkSlip(id)).MarkedAsImportant);
        // A second call clears the flag, so the call toggles it; the earlier move to WorkInWaiting
        // stays.
        Slips(la => la.MarkWorkSlipAsImportant(id));
        var slip = Slips(la => la.GetWorkSlip(id));
        Assert.Equal((WorkSlipStatus.WorkInWaiting, false), (slip.Status, slip.MarkedAsImportant));

        Assert.True(Slips(la => la.DeleteWorkSlip(id)));

        // A deleted slip is left out of both the status list and the search.
        Assert.Empty(Slips(la => la.GetWorkSlips(WorkSlipStatus.WorkInWaiting)));
        Assert.Empty(Slips(la => la.SearchWorkSlips([WorkSlipStatus.WorkInWaiting], slip.WorkSlipDate, slip.WorkSlipDate)));
    }

    [Fact]
    public void WorkTimesAreAddedUpdatedAndDeleted()
    {
        var id = StoreSlip();
        // Two entries for employee 1 are saved, and they come back in the given order with their
        // TotalHours unchanged.
        var saved = Slips(la => la.SaveWorkTimes(id, 1, [
            new WorkTime { TotalHours = 2.5, Date = DateTime.Today, StartTime = new(8, 0, 0), EndTime = new(10, 30, 0) },
            new WorkTime { TotalHours = 1, Date = DateTime.Today }]));
        Assert.Equal([2.5, 1], saved.Select(x => x.TotalHours));

        var entry = Slips(la => la.GetWorkTime(saved[0].Id));
        Assert.Equal((1, new TimeSpan(10, 30, 0)), (entry.EmployeId, entry.EndTime));
        entry.TotalHours = 3;
        // Only the edited entry is passed, yet both come back, the first now at 3, so the result
        // holds stored entries, not just the input.
        Assert.Equal([3, 1], Slips(la => la.SaveWorkTimes(id, 1, [entry])).OrderBy(x => x.Id).Select(x => x.TotalHours));

        Assert.True(Slips(la => la.DeleteWorkTime(saved[1].Id)));
        // A deleted entry reads back as null, not as an exception.
        Assert.Null(Slips(la => la.GetWorkTime(saved[1].Id)));
    }

    [Fact]
    public void OnePartOfEachListIsRemoved()
    {
        var id = StoreSlip();
        var slip = Slips(la => la.GetWorkSlip(id));

        Assert.True(Slips(la => la.DeleteHeadSlipPart(slip.CylinderHeadParts[0].Id)));
        Assert.True(Slips(la => la.DeleteEngineSlipPart(slip.EngineParts[0].Id)));

        var stored = Slips(la => la.GetWorkSlip(id));
        // Removing the first part of each list turns 5 into 4 and 26 into 25, and the former
        // second parts now come first.
        Assert.Equal((7, 10, 4, 25), Checklists(stored));
        Assert.Equal((slip.CylinderHeadParts[1].Id, slip.EngineParts[1].Id), (stored.CylinderHeadParts[0].Id, stored.EngineParts[0].Id));
    }

    [Fact]
    public void SlipIsConvertedIntoRebuiltEngine()
    {
        // Only employee 1 gets a row. Employee 5 has none, so its entry below supplies its own
        // EmployeName.
        Use(c => { c.Employes.Add(new Employe { Id = 1, Name = "Jean" }); return c.SaveChanges(); });
        var id = StoreSlip(s =>
        {
            s.CustomerPhone = "555-1234";
            // The default lists are replaced by two head parts and two engine parts, one of each
            // required.
            s.CylinderHeadParts = [new() { Name = "Guides" }, new() { Name = "Stem seals", Required = true }];
            s.EngineParts = [new() { Name = "Rings" }, new() { Name = "Pistons", Required = true, Quantity = 8 }];
        });
        Slips(la => la.SaveWorkTimes(id, 1, [new WorkTime { TotalHours = 2.5 }, new WorkTime { TotalHours = 1 }]));
        Slips(la => la.SaveWorkTimes(id, 5, [new WorkTime { TotalHours = 0.5, EmployeName = "Luc" }]));
        var slip = Slips(la => la.GetWorkSlip(id));

        var engine = Slips(la => la.ConvertIntoRebuiltEngine(slip, "M-100"));

        // Required parts come first, head before engine, and the others follow in the same
        // head-then-engine order.
        Assert.Equal(["Stem seals", "Pistons", "Guides", "Rings"], engine.Parts.Select(p => p.Name));
        var stored = Engines(la => la.GetRebuiltEngine(engine.Id));
        // The customer is expected as name directly followed by the phone in parentheses. Builders
        // joins the name of employee 1, from its row, with the EmployeName of employee 5. WorkTime
        // is the text of 2.5 + 1 + 0.5 = 4 hours.
        Assert.Equal(("M-100", "Garage Tremblay(555-1234)", "Jean, Luc", "4"), (stored.EngineNo, stored.Customer, stored.Builders, stored.WorkTime));
        // The stored first part has quantity 8, which only Pistons had, so the stored order
        // differs from the returned list.
        Assert.Equal((4, 8), (stored.Parts.Count, stored.Parts[0].Quantity));
    }
}
