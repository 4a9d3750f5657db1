/*
 * Seeds the employee table on first run, then takes one work slip through its whole cycle against
 * the database: a new slip from the default template is filled in and saved, then hours are logged
 * against it. It is reloaded and completed, which yields the notices printed next, and is then
 * converted into a rebuilt engine. Last, both the slip and the engine are exported to Excel files
 * in the folder given as the only argument. Each step gets its own context through WorkSlips, so
 * no tracked entity passes from one step to the next, and later steps find records only by the ids
 * returned earlier.
 */
using TorriLix.Data;
using TorriLix.Repository.Context;
using TorriLix.Repository.Controllers;

// Runs the data layer's jobs once, as the program joins its classes: a new context per operation.
if (args.Length != 1)
{
    // Exactly one argument, the output folder, is required; any other count prints the usage line
    // and ends with exit code 1.
    Console.WriteLine("Usage : dotnet run --project example -- <dossier>");
    return 1;
}
// CreateDirectory also succeeds when the folder already exists and creates missing parents;
// FullName makes the printed file paths absolute.
var folder = Directory.CreateDirectory(args[0]).FullName;

// The NotificationLA gets the same context as the WorkSlipLA, so both see the same tracked
// entities; the context is disposed as soon as the operation returns.
T WorkSlips<T>(Func<WorkSlipLA, T> operation)
{
    using var context = new VelroRenContext();
    return operation(new WorkSlipLA(context, new NotificationLA(context)));
}

using (var context = new VelroRenContext())
{
    // EnsureCreated builds the schema only when the database does not exist yet; it leaves an
    // existing database as it is.
    context.Database.EnsureCreated();
    // Seeding only when the table is empty keeps reruns from adding the same two employees again.
    if (!context.Employes.Any())
    {
        context.Employes.AddRange(new Employe { Name = "Jean Roy" }, new Employe { Name = "Marc Côté" });
        context.SaveChanges();
    }
}

// A null id yields a new, unsaved slip; the First lookups below rely on its default lists holding
// these names and throw InvalidOperationException if one is absent.
var slip = WorkSlips(la => la.GetWorkSlip(null));
slip.Customer = "Garage Tremblay";
slip.CustomerPhone = "418-555-0123";
slip.EngineOrVehiculeInfos = "Chevrolet 350";
slip.HeadCastingNumber = "3973487";
slip.Problem = "Surchauffe, perte de compression.";
slip.SlipCategories.First(c => c.Name == "Tête").Selected = true;
slip.Tasks.First(t => t.Name == "Magnaflux").Selected = true;
// Tasks outside the default checklist can be appended with any TaskType.
slip.Tasks.Add(new WorkTask { Name = "Installer le moteur", Selected = true, TaskType = TaskType.Mecanique });
slip.CylinderHeadParts.First(p => p.Name == "Guides").Quantity = 16;
slip.EngineParts.First(p => p.Name == "Pistons").Quantity = 8;
slip.EngineParts.First(p => p.Name == "Pistons").CustomerPrice = 480m;
// Only the returned id is kept; every later step reloads or refers to the slip through it.
var slipId = WorkSlips(la => la.SaveWorkSlip(slip)).Id;
Console.WriteLine($"Bon de travail enregistré : nº {slipId}");

var employe = WorkSlips(la => la.GetAvailableEmployes()).First();
// TotalHours is supplied explicitly and matches the span given, 8:00 to 10:30 being 2.5 h.
var times = WorkSlips(la => la.SaveWorkTimes(slipId, employe.Id,
    [new WorkTime { Date = DateTime.Today, StartTime = new(8, 0, 0), EndTime = new(10, 30, 0), TotalHours = 2.5 }]));
Console.WriteLine($"Temps de {employe.Name} : {times.Count} entrée(s), {times.Sum(t => t.TotalHours)} h");

// The slip is reloaded so the completion is applied to the stored state, hours included.
slip = WorkSlips(la => la.GetWorkSlip(slipId));
slip.Status = WorkSlipStatus.WorkCompleted;
slip.CompletedDate = DateTime.Now;
// Saving with WorkCompleted is what makes the notice listed just below appear.
WorkSlips(la => la.SaveWorkSlip(slip));
using (var context = new VelroRenContext())
{
    foreach (var notice in new NotificationLA(context).GetNotifications())
        Console.WriteLine($"Avis : bon nº {notice.SlipId} terminé pour {notice.CustomerName}");
}

// The slip loaded at the reload step is passed, so the conversion works from its stored parts and
// hours.
var engine = WorkSlips(la => la.ConvertIntoRebuiltEngine(slip, $"M-{slipId}"));
Console.WriteLine($"Moteur rebâti : nº {engine.Id}, {engine.Parts.Count} pièces, par {engine.Builders}");

using (var context = new VelroRenContext())
{
    // ExportLA is given both LA objects on one shared context.
    var export = new ExportLA(new WorkSlipLA(context, new NotificationLA(context)), new RebuiltEngineLA(context));
    var slipFile = Path.Combine(folder, $"bon-{slipId}.xlsx");
    // File.Create overwrites an existing file, and each stream is closed before the next file is
    // written.
    using (var stream = File.Create(slipFile))
        export.ExportWorkSlipToExcel(slipId, stream);
    var engineFile = Path.Combine(folder, $"moteur-{engine.Id}.xlsx");
    using (var stream = File.Create(engineFile))
        export.ExportRebuiltEngineToExcel(engine.Id, stream);
    Console.WriteLine($"Fichiers : {slipFile}, {engineFile}");
}
// Exit code 0 marks a full run, as opposed to 1 for a usage error.
return 0;
