/*
 * Fills Excel templates embedded in the entry assembly with data from a work slip or a rebuilt
 * engine, then writes the finished workbook to a stream supplied by the caller. Each export loads
 * its record through the injected interface and returns false when there is none. Otherwise it
 * copies the template into a memory stream, opens it with ClosedXML, runs its populate methods on
 * fixed worksheets and saves. Fields go into named ranges and part lists are appended to named
 * tables, so those names must exist in the template files. In every part table, parts with a
 * non-zero quantity come before zero-quantity ones.
 */
using TorriLix.Data;
using TorriLix.Repository.Tools;
using ClosedXML.Excel;
using System.Reflection;

namespace TorriLix.Repository.Controllers
{
    public class ExportLA : IExportLA
    {
        private readonly IWorkSlipLA _workSlipController;
        private readonly IRebuiltEngineLA _rebuiltEngineController;

        public ExportLA(IWorkSlipLA workSlipController, IRebuiltEngineLA rebuiltEngineController)
        {
            _workSlipController = workSlipController;
            _rebuiltEngineController = rebuiltEngineController;
        }

        /// <summary>
        /// Returns false only when no slip has the given id; a missing template throws from
        /// GetSlipTemplate instead. The first worksheet gets the general information and head
        /// parts, the second the engine parts and totals.
        /// </summary>
        public bool ExportWorkSlipToExcel(int workslipId, Stream saveAs)
        {
            var workSlip = _workSlipController.GetWorkSlip(workslipId);

            if (workSlip == null)
                return false;

            using (var modifiedStream = new MemoryStream())
            {
                // The workbook reads from the memory stream copy, so that stream must stay open
                // while the workbook is used; the using order disposes the workbook first.
                using var wb = new XLWorkbook(GetSlipTemplate(modifiedStream));

                var tableWorksheet = wb.Worksheet(1);
                var sumWorksheet = wb.Worksheet(2);

                PopulateWorkSlipGeneralInformations(workSlip, tableWorksheet);
                PopulateHeadParts(workSlip, tableWorksheet);
                PopulateEngineParts(workSlip, sumWorksheet);
                AppendTotalInfos(workSlip, sumWorksheet);

                // Rewinds the caller's stream so the workbook is written from its start, which
                // requires a seekable stream.
                saveAs.Position = 0;
                wb.SaveAs(saveAs);

                return true;
            }
        }

        /// <summary>
        /// Copies the embedded slip template into the given stream and rewinds it to position 0 so
        /// XLWorkbook reads from the beginning. The resource stream is disposed here but the
        /// caller's stream is not. The resource is looked up in the entry assembly, so it must be
        /// embedded in the application that starts the process.
        /// </summary>
        public Stream GetSlipTemplate(Stream templateStream)
        {
            using (Stream? template = Assembly.GetEntryAssembly()!.GetManifestResourceStream("TorriLix.UI.Template.SlipTemplate.xlsx"))
            {
                if (template != null)
                {
                    template.CopyTo(templateStream);
                    templateStream.Position = 0;
                    return templateStream;
                }
                else
                {
                    throw new Exception("Impossible de trouver le gabarit d'impression Excel.");
                }
            }
        }

        private void PopulateWorkSlipGeneralInformations(WorkSlip slip, IXLWorksheet worksheet)
        {
            // The phone is added in parentheses only when present, e.g. customer "A" with phone
            // "123" gives "A (123)".
            var customerInfo = slip.Customer;

            if (!string.IsNullOrEmpty(slip.CustomerPhone))
                customerInfo += $" ({slip.CustomerPhone})";

            worksheet.Range("nom_client").Value = customerInfo;
            worksheet.Range("moteur").Value = slip.EngineOrVehiculeInfos;
            // Only selected categories are listed, joined by commas; with none selected the cell
            // holds just the label.
            worksheet.Range("categories").Value = "Catégories : " + string.Join(", ", slip.SlipCategories.Where(c => c.Selected).Select(c => c.Name));
            worksheet.Range("no_head").Value = "Nº tête : " + slip.HeadCastingNumber;
            worksheet.Range("no_block").Value = "Nº bloc : " + slip.BlockCastingNumber;
            worksheet.Range("no_crank").Value = "Nº crank : " + slip.CrankCastingNumber;
            // Each platform newline sequence becomes two spaces so the text stays on one line in
            // the cell.
            worksheet.Range("prob_textarea").Value = slip.Problem.Replace(Environment.NewLine, "  ");
            worksheet.Range("work_to_do").Value = string.Join(", ", slip.Tasks.Where(t => t.Selected).Select(t => t.Name));
            worksheet.Range("work_to_do_textarea").Value = slip.OtherTasksInfos.Replace(Environment.NewLine, "  ");
            worksheet.Range("infos_textarea").Value = slip.Notes.Replace(Environment.NewLine, "  ");
            worksheet.Range("slip_category").Value = slip.Status.GetDisplayName();
            worksheet.Range("export_date").Value = DateTime.Now.ToShortDateString();
            // Sum of all logged hours; an empty list gives 0.
            worksheet.Range("hours_done").Value = slip.WorkHours.Sum(wh => wh.TotalHours);
        }

        private void PopulateHeadParts(WorkSlip slip, IXLWorksheet worksheet)
        {
            var partTable = worksheet.Table("HeadParts");

            // The sort puts parts with a non-zero quantity first; LINQ ordering is stable, so each
            // group keeps its original order. A missing cost or price is written as 0.
            var data = slip.CylinderHeadParts
                .OrderByDescending(p => p.Quantity != 0)
                .Select(p => new object[]
                {
                    p.Name,
                    p.PartNumber,
                    p.Quantity,
                    p.Cost.GetValueOrDefault(),
                    p.CustomerPrice.GetValueOrDefault(),
                    p.AdditionalInfos
                });

            partTable.AppendData(data);

            // A template table starts with a blank data row; after appending, that row is first
            // and is removed only if every cell is still empty, so a filled first row is never
            // deleted. With no part it stays, as a table may not be left without rows.
            var firstRowAdded = partTable.DataRange?.FirstRow();
            if (firstRowAdded != null && slip.CylinderHeadParts.Any())
            {
                if (firstRowAdded.Cells().All((c) => c.IsEmpty()))
                    firstRowAdded.Delete();
            }
        }

        private void PopulateEngineParts(WorkSlip slip, IXLWorksheet worksheet)
        {
            var partTable = worksheet.Table("EngineParts");

            // Engine parts go to the table on the second worksheet, in the same column order as
            // the head parts.
            var data = slip.EngineParts
                .OrderByDescending(p => p.Quantity != 0)
                .Select(p => new object[]
                {
                    p.Name,
                    p.PartNumber,
                    p.Quantity,
                    p.Cost.GetValueOrDefault(),
                    p.CustomerPrice.GetValueOrDefault(),
                    p.AdditionalInfos
                });

            partTable.AppendData(data);

            var firstRowAdded = partTable.DataRange?.FirstRow();
            // With no engine parts the cleanup is skipped and the template's blank row remains.
            if (firstRowAdded != null && slip.EngineParts.Any())
            {
                if (firstRowAdded.Cells().All((c) => c.IsEmpty()))
                    firstRowAdded.Delete();
            }
        }

        private void AppendTotalInfos(WorkSlip slip, IXLWorksheet worksheet)
        {
            // With no completion date the cell is set to an empty string, overwriting whatever the
            // template held there.
            worksheet.Range("completed_on").Value = slip.CompletedDate?.ToShortDateString() ?? "";
            worksheet.Range("export_date2").Value = DateTime.Now.ToShortDateString();

            // Only selected tasks of the mechanical type are listed here.
            var employeTasks = slip.Tasks.Where(x => x.TaskType == TaskType.Mecanique).Where(t => t.Selected);
            var additionalWorks = "";

            // With tasks "A" and "B" and other infos "x", the cell reads "A, B. x"; with no such
            // task only the other infos appear.
            if (employeTasks.Any())
                additionalWorks = string.Join(", ", employeTasks.Select(t => t.Name)) + ". ";

            additionalWorks += slip.OtherEmployeTaskInfos.Replace(Environment.NewLine, "  ");
            worksheet.Range("additional_work_textarea").Value = additionalWorks;
        }

        /// <summary>
        /// Same flow as the work slip export, using the rebuilt engine template and a single
        /// worksheet; returns false only when the engine is not found.
        /// </summary>
        public bool ExportRebuiltEngineToExcel(int engineId, Stream saveAs)
        {
            var engine = _rebuiltEngineController.GetRebuiltEngine(engineId);

            if (engine == null)
            {
                return false;
            }

            using (var modifiedStream = new MemoryStream())
            {
                using var wb = new XLWorkbook(GetRebuiltEngineTemplate(modifiedStream));

                var worksheet = wb.Worksheet(1);

                PopulateRebuiltEngineGeneralInformations(engine, worksheet);

                PopulateParts(engine, worksheet);

                saveAs.Position = 0;
                wb.SaveAs(saveAs);

                return true;
            }
        }

        /// <summary>
        /// Same as GetSlipTemplate, but copies the rebuilt engine template.
        /// </summary>
        public Stream GetRebuiltEngineTemplate(Stream templateStream)
        {
            using (Stream? template = Assembly.GetEntryAssembly()!.GetManifestResourceStream("TorriLix.UI.Template.RebuiltEngineTemplate.xlsx"))
            {
                if (template != null)
                {
                    template.CopyTo(templateStream);
                    templateStream.Position = 0;
                    return templateStream;
                }
                else
                {
                    throw new Exception("Impossible de trouver le gabarit d'impression Excel.");
                }
            }
        }

        public void PopulateRebuiltEngineGeneralInformations(RebuiltEngine engine, IXLWorksheet worksheet)
        {
            worksheet.Range("no_engine").Value = engine.EngineNo;
            worksheet.Range("delivery_date").Value = engine.DeliveryDate;
            worksheet.Range("engine_brand").Value = engine.Model;
            worksheet.Range("customer_val").Value = engine.Customer;

            worksheet.Range("no_head").Value = $"Nº tête : {engine.HeadNo}";
            worksheet.Range("no_crank").Value = $"Nº crank : {engine.CrankNo}";

            // Null notes become an empty cell; newlines are flattened as on the work slip.
            worksheet.Range("notes").Value = engine.Notes?.Replace(Environment.NewLine, "  ") ?? "";

            worksheet.Range("techs").Value = engine.Builders;

            // WorkTime is appended as text after the label.
            worksheet.Range("hours_done_val").Value = "Temps : " + engine.WorkTime;
            worksheet.Range("print_time").Value = DateTime.Now.ToShortDateString();
        }

        private void PopulateParts(RebuiltEngine engine, IXLWorksheet worksheet)
        {
            // Looks the table up by name and throws a descriptive exception when it is absent.
            var table = worksheet.Tables.FirstOrDefault(t => t.Name == "PartsTable")
                ?? throw new Exception("PartsTable not found in worksheet.");

            // A null part list is treated as empty.
            var parts = engine.Parts?.OrderByDescending(p => p.Quantity != 0).ToList() ?? new();

            // Pads the table to at least 35 data rows: 10 parts give 25 blank rows, while 40 parts
            // give Math.Max(-5, 0) = 0.
            int rowsToAdd = Math.Max(35 - parts.Count, 0);

            var data = parts.Select(p => new object[]
            {
                p.Name ?? "",
                p.PartNumber ?? "",
                p.Quantity,
                p.Cost.GetValueOrDefault(),
                p.CustomerPrice.GetValueOrDefault(),
                p.AdditionalInfos ?? ""
            }).ToList();

            for (int i = 0; i < rowsToAdd; i++)
            {
                data.Add(new object[] { "", "", "", "", "", "" });
            }

            table.AppendData(data);

            // Unlike the slip tables, this check runs even with no parts. The first data row is
            // deleted only if every cell is empty. Each part row holds a numeric quantity, cost
            // and price, so a part row is never removed.
            var firstRowAdded = table.DataRange?.FirstRow();
            if (firstRowAdded != null)
            {
                if (firstRowAdded.Cells().All(c => c.IsEmpty()))
                    firstRowAdded.Delete();
            }
        }
    }
}
