/*
 * Tests RebuiltEngineLA: a new engine comes from GetRebuiltEngine() as an active template of 31
 * parts, and is saved and then updated. Engines are listed by date, filtered by a range and
 * deleted together with single parts. StoreEngine sets the completion and delivery dates to the
 * same day, so these tests do not tell which one drives the listing.
 */
using TorriLix.Data;

namespace TorriLix.Repository.Tests;

public class RebuiltEngineTests : DatabaseTest
{
    private int StoreEngine(DateTime date)
    {
        var engine = Engines(la => la.GetRebuiltEngine());
        engine.CompletedDate = engine.DeliveryDate = date;
        return Engines(la => la.SaveRebuiltEngine(engine).Id);
    }

    [Fact]
    public void NewEngineIsStoredThenUpdated()
    {
        var engine = Engines(la => la.GetRebuiltEngine());
        Assert.Equal((31, true), (engine.Parts.Count, engine.Active));
        engine.EngineNo = "M-1";
        var id = Engines(la => la.SaveRebuiltEngine(engine).Id);

        var stored = Engines(la => la.GetRebuiltEngine(id));
        stored.EngineNo = "M-2";
        stored.Parts[5].Quantity = 2;
        // A named part and an entirely empty part are appended to the stored engine.
        stored.Parts.Add(new RebuiltEnginePart { Name = "Gasket", Quantity = 1 });
        stored.Parts.Add(new RebuiltEnginePart());
        Engines(la => la.SaveRebuiltEngine(stored));

        var updated = Engines(la => la.GetRebuiltEngine(id));
        // 31 parts plus 2 added would be 33; 32 is expected, so the empty part is not stored.
        Assert.Equal(("M-2", 32), (updated.EngineNo, updated.Parts.Count));
        // Gasket was added last yet comes second, so parts do not come back in the order they were
        // saved in.
        Assert.Equal(["Valve springs", "Gasket", "Transport"], updated.Parts.Take(3).Select(p => p.Name));
    }

    [Fact]
    public void EnginesAreListedByDatesAndDeleted()
    {
        var march = StoreEngine(new DateTime(2026, 3, 10));
        var april = StoreEngine(new DateTime(2026, 4, 10));
        // The later engine is expected first, so the listing is newest first.
        Assert.Equal([april, march], Engines(la => la.GetRebuiltEngines()).Select(e => e.Id));
        // The range ends on the earlier engine's exact day and still returns it, so the end date
        // is inclusive.
        Assert.Equal([march], Engines(la => la.GetRebuiltEngines(new DateTime(2026, 3, 1), new DateTime(2026, 3, 10))).Select(e => e.Id));

        var part = Engines(la => la.GetRebuiltEngine(march)).Parts[0];
        // Deleting one part leaves 30 of the 31 template parts.
        Assert.True(Engines(la => la.DeleteRebuiltEnginePart(part.Id)));
        Assert.Equal(30, Engines(la => la.GetRebuiltEngine(march)).Parts.Count);
        Assert.True(Engines(la => la.DeleteRebuiltEngine(march)));
        Assert.Equal([april], Engines(la => la.GetRebuiltEngines()).Select(e => e.Id));
    }
}
