namespace TorriLix.Data;

/// <summary>
/// What a head part and an engine part of a work slip have in common.
/// </summary>
public abstract class SlipPart
{
    public int Id { get; set; }
    public int WorkSlipId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PartNumber { get; set; } = string.Empty;
    public int Quantity { get; set; }
    public decimal? Cost { get; set; }
    public decimal? CustomerPrice { get; set; }
    public string AdditionalInfos { get; set; } = string.Empty;
    public bool Required { get; set; }

    public RebuiltEnginePart DuplicateForRebuiltEngine()
    {
        return new RebuiltEnginePart
        {
            Name = Name,
            PartNumber = PartNumber,
            Quantity = Quantity,
            Cost = Cost,
            CustomerPrice = CustomerPrice,
            AdditionalInfos = AdditionalInfos
        };
    }
}
