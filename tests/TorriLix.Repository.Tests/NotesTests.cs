/*
 * Tests NotesLA with a fresh context for each call. A new note comes from GetNote(role) with that
 * role and the active flag set. The test then saves it, reloads it by id, lists notes for one role
 * ordered by DisplayIndex, reorders with UpdateIndexes and removes one with DeleteNote.
 */
using TorriLix.Data;
using TorriLix.Repository.Controllers;

namespace TorriLix.Repository.Tests;

public class NotesTests : DatabaseTest
{
    private T Notes<T>(Func<NotesLA, T> operation) => Use(context => operation(new NotesLA(context)));

    private Note StoreNote(NoteAccessRole role, string name, int index)
    {
        // Passing only a role gives a new note preset for that role.
        var note = Notes(la => la.GetNote(role));
        note.Name = name;
        note.DisplayIndex = index;
        Assert.True(Notes(la => la.Save(note)));
        // The same object is returned, and later lookups by its Id succeed, so Save writes the
        // generated key back into the note it is given.
        return note;
    }

    [Fact]
    public void NotesAreSavedListedReorderedAndHidden()
    {
        var first = StoreNote(NoteAccessRole.Admin, "Fournisseurs", 0);
        var second = StoreNote(NoteAccessRole.Admin, "Horaire", 1);
        // This employee note at index 0 must stay out of the Admin list checked below.
        StoreNote(NoteAccessRole.Employe, "Outils", 0);
        Assert.Equal((NoteAccessRole.Admin, true), (first.AccessRole, first.Active));

        var stored = Notes(la => la.GetNote(NoteAccessRole.Admin, first.Id));
        stored.Description = "Liste des fournisseurs";
        Assert.True(Notes(la => la.Save(stored)));
        Assert.Equal("Liste des fournisseurs", Notes(la => la.GetNote(NoteAccessRole.Admin, first.Id)).Description);
        Assert.Equal([first.Id, second.Id], Notes(la => la.GetNotes(NoteAccessRole.Admin)).Select(n => n.Id));

        // Moving the first note from 0 to 2 places it after the second, which is at 1.
        first.DisplayIndex = 2;
        Assert.True(Notes(la => la.UpdateIndexes([first])));
        Assert.Equal([second.Id, first.Id], Notes(la => la.GetNotes(NoteAccessRole.Admin)).Select(n => n.Id));

        // After deletion only the first Admin note is listed.
        Assert.True(Notes(la => la.DeleteNote(second.Id)));
        Assert.Equal([first.Id], Notes(la => la.GetNotes(NoteAccessRole.Admin)).Select(n => n.Id));
    }
}
