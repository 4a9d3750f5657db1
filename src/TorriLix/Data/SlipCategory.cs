/*
 * Selectable category of a work slip, with its name and a selected flag.
 */
namespace TorriLix.Data;

public class SlipCategory
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public bool Selected { get; set; }
}
