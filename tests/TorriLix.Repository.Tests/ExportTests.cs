/*
 * Exports a saved work slip and a saved rebuilt engine through ExportLA into memory, reopens the
 * result with ClosedXML and checks named ranges and table rows. Test data is stored through fresh
 * contexts first. Export then runs the export on one more context and asserts that it reports
 * success before the workbook is read.
 */
using System.Reflection;
using ClosedXML.Excel;
using TorriLix.Data;
using TorriLix.Repository.Controllers;

namespace TorriLix.Repository.Tests;

/// <summary>
/// The export reads its templates from the entry assembly; this test assembly embeds them under
/// the same names as the program and stands in as the entry assembly.
/// </summary>
public class ExportTests : DatabaseTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test, after the base
    /// constructor has rebuilt the database.
    /// </summary>
    public ExportTests() => Assembly.SetEntryAssembly(typeof(ExportTests).Assembly);

    private XLWorkbook Export(Func<ExportLA, Stream, bool> export)
    {
        var stream = new MemoryStream();
        Assert.True(Use(context => export(
            new ExportLA(new WorkSlipLA(context, new NotificationLA(context)), new RebuiltEngineLA(context)), stream)));
        // Writing the workbook moved the position to the end; rewinding lets XLWorkbook read it
        // from the start.
        stream.Position = 0;
        return new XLWorkbook(stream);
    }

    /// <summary>
    /// Reads the first cell of a workbook-level named range as text.
    /// </summary>
    private static string Text(XLWorkbook workbook, string name) => workbook.Range(name)!.FirstCell().GetString();

    [Fact]
    public void WorkSlipIsExportedIntoItsTemplate()
    {
        var slip = Slips(la => la.GetWorkSlip(null));
        slip.Customer = "Garage Tremblay";
        slip.CustomerPhone = "555-1234";
        slip.Status = WorkSlipStatus.WorkInProgress;
        // The second default category is selected, and the categories range is expected to list
        // only it, as Moteur.
        slip.SlipCategories[1].Selected = true;
        slip.Tasks[0].Selected = true;
        slip.Tasks.Add(new WorkTask { Name = "Installer le moteur", Selected = true, TaskType = TaskType.Mecanique });
        slip.Tasks.Add(new WorkTask { Name = "Poser la pompe", TaskType = TaskType.Mecanique });
        slip.CylinderHeadParts[3].Quantity = 8;
        // The engine part list is left empty to check the table at the end of the test.
        slip.EngineParts.Clear();
        var id = Slips(la => la.SaveWorkSlip(slip).Id);
        // Two entries of 2.5 h and 1 h are expected to be summed to 3.5 in hours_done.
        Slips(la => la.SaveWorkTimes(id, 1, [new WorkTime { TotalHours = 2.5 }, new WorkTime { TotalHours = 1 }]));

        using var workbook = Export((export, stream) => export.ExportWorkSlipToExcel(id, stream));

        Assert.Equal("Garage Tremblay (555-1234)", Text(workbook, "nom_client"));
        Assert.Equal("Catégories : Moteur", Text(workbook, "categories"));
        // Only selected tasks are listed, so the unselected Poser la pompe is left out.
        Assert.Equal("Magnaflux, Installer le moteur", Text(workbook, "work_to_do"));
        Assert.Equal("Travaux en cours", Text(workbook, "slip_category"));
        Assert.Equal(3.5, workbook.Range("hours_done")!.FirstCell().GetDouble());
        Assert.Equal(["Valves d'exhaust", "Stem seals", "Guides", "Valves d'intake", "Valve springs"],
            workbook.Worksheet(1).Table("HeadParts").DataRange.Rows().Select(r => r.Cell(1).GetString()));
        // The selected Mecanique task also goes to the extra-work text, followed by a period and a
        // space.
        Assert.Equal("Installer le moteur. ", Text(workbook, "additional_work_textarea"));
        // With no engine parts, the table still keeps one empty row.
        Assert.Equal([""], workbook.Worksheet(2).Table("EngineParts").DataRange.Rows().Select(r => r.Cell(1).GetString()));
    }

    [Fact]
    public void RebuiltEngineIsExportedWithItsPartsPadded()
    {
        // GetRebuiltEngine() gives an unsaved template of 31 parts.
        var engine = Engines(la => la.GetRebuiltEngine());
        engine.EngineNo = "M-7";
        engine.Builders = "Jean, Luc";
        engine.WorkTime = "4";
        // Keeping the first 10 parts makes the padding visible: the table is expected to hold 35
        // rows, and every row from index 10 on is empty.
        engine.Parts.RemoveRange(10, engine.Parts.Count - 10);
        engine.Parts[2].Quantity = 2;
        var id = Engines(la => la.SaveRebuiltEngine(engine).Id);

        using var workbook = Export((export, stream) => export.ExportRebuiltEngineToExcel(id, stream));

        Assert.Equal(("M-7", "Jean, Luc", "Temps : 4"),
            (Text(workbook, "no_engine"), Text(workbook, "techs"), Text(workbook, "hours_done_val")));
        var rows = workbook.Worksheet(1).Table("PartsTable").DataRange.Rows().Select(r => r.Cell(1).GetString()).ToList();
        // The expected rows show that the parts do not keep their list order: Guides comes first
        // and Transport second.
        Assert.Equal((35, "Guides", "Transport", ""), (rows.Count, rows[0], rows[1], rows[10]));
    }
}
