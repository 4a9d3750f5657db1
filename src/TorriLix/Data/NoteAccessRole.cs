/*
 * Roles a note can belong to, Employe (0) and Admin (1).
 */
namespace TorriLix.Data;

public enum NoteAccessRole
{
    Employe,
    Admin
}
