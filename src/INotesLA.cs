/*
 * Declares note access: listing or fetching notes filtered by an access role, plus deleting,
 * saving and reindexing a note list.
 */
using TorriLix.Data;
using System.Collections.Generic;

namespace TorriLix.Repository.Controllers;

public interface INotesLA
{
    IList<Note> GetNotes(NoteAccessRole accessRole);
    Note GetNote(NoteAccessRole accessRole, int? id = null);

    bool DeleteNote(int noteId);
    bool Save(Note note);
    bool UpdateIndexes(IList<Note> notes);
}
