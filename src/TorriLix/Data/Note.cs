/*
 * Note with an access role, a display position, an active flag and a creation date; name and
 * description may be null.
 */
namespace TorriLix.Data;

public class Note
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public NoteAccessRole AccessRole { get; set; }
    public int DisplayIndex { get; set; }
    public bool Active { get; set; }
    public DateTime CreationDate { get; set; }
}
