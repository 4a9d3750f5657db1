/*
 * Part line of a rebuilt engine, linked through RebuiltEngineId. Cost and customer price are
 * nullable, so either can stay unset.
 */
namespace TorriLix.Data;

public class RebuiltEnginePart
{
    public int Id { get; set; }
    public int RebuiltEngineId { get; set; }
    public string? Name { get; set; }
    public string? PartNumber { get; set; }
    public int Quantity { get; set; }
    public decimal? Cost { get; set; }
    public decimal? CustomerPrice { get; set; }
    public string? AdditionalInfos { get; set; }
}
