/*
 * Employee with an integer key and a name that defaults to empty.
 */
namespace TorriLix.Data;

public class Employe
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
