/*
 * Declares exports of a work slip or rebuilt engine, chosen by id, into a caller-supplied stream,
 * with template lookups.
 */
using System.IO;

namespace TorriLix.Repository.Controllers;

public interface IExportLA
{
    bool ExportWorkSlipToExcel(int workslipId, Stream saveAs);
    Stream GetSlipTemplate(Stream templateStream);
    bool ExportRebuiltEngineToExcel(int engineId, Stream saveAs);
    Stream GetRebuiltEngineTemplate(Stream templateStream);
}
