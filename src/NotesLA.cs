/*
 * Reads and writes notes through the shared context, grouping them by access role. Deleting a note
 * clears its Active flag instead of removing the row. Lists are ordered by DisplayIndex, which
 * UpdateIndexes rewrites, and each write method reports whether SaveChanges wrote any row.
 */
using TorriLix.Data;
using TorriLix.Repository.Context;

namespace TorriLix.Repository.Controllers
{
    public class NotesLA : INotesLA
    {
        VelroRenContext _context;
        public NotesLA(VelroRenContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Only active notes of the given role are returned, in ascending display order.
        /// </summary>
        public IList<Note> GetNotes(NoteAccessRole accessRole)
        {
            return _context.Notes.Where(x => x.Active && x.AccessRole == accessRole).OrderBy(x=>x.DisplayIndex).ToList();
        }

        /// <summary>
        /// With no id this returns a new, unsaved, active note stamped with the current time. With
        /// an id the stored note is loaded and the role argument is not used; an unknown id throws.
        /// </summary>
        public Note GetNote(NoteAccessRole accessRole, int? id = default)
        {
            if (id == null)
            {
                var newNote = new Note() { AccessRole = accessRole };
                newNote.CreationDate = DateTime.Now;
                newNote.Active = true;
                return newNote;
            }

            return _context.Notes.Find(id) ?? throw new NullReferenceException("Aucune note retrouvée pour cet identifiant.");
        }

        public bool DeleteNote(int noteId)
        {
            var note = _context.Notes.Find(noteId) ?? throw new NullReferenceException("Aucune note retrouvée pour cet identifiant.");
            
            _context.Notes.Update(note);
            note.Active = false;
            return _context.SaveChanges() > 0;
        }

        public bool Save(Note note)
        {
            // An existing note only takes Name and Description from the argument; other fields
            // stay as stored.
            if (note.Id > 0)
            {
                var dbTargetedNote = _context.Notes.Find(note.Id)!;

                _context.Notes.Update(dbTargetedNote);

                // Returns true without saving when neither field changed, so an unchanged save
                // still counts as success.
                if(dbTargetedNote.Description == note.Description && dbTargetedNote.Name == note.Name)
                    return true;

                dbTargetedNote.Description = note.Description;
                dbTargetedNote.Name = note.Name;

                return _context.SaveChanges() > 0;
            }
            else
            {
                // A new note gets its creation time and active flag here, whatever the caller set.
                note.CreationDate = DateTime.Now;
                note.Active = true;
                _context.Notes.Add(note);
                try
                {
                    return _context.SaveChanges() > 0;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public bool UpdateIndexes(IList<Note> notes)
        {
            // Ids not found in the database are skipped. If none is found or the list is empty,
            // SaveChanges writes nothing and the result is false.
            foreach (var note in notes)
            {
                var dbNote = _context.Notes.Find(note.Id);
                if (dbNote != null)
                {
                    _context.Notes.Update(dbNote);
                    dbNote.DisplayIndex = note.DisplayIndex;
                }
            }

            try
            {
                return _context.SaveChanges() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
