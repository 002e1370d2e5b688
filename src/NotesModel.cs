/*
 * Parses a JSON array into Note objects, each element filled by Note.Parse, and keeps them in
 * NoteList. Set forwards to Parse and Get returns an empty string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class NotesModel : BaseEntity
    {
        public NotesModel()
        {
            NoteList = new List<Note>();
        }
       
        public List<Note> NoteList { get; set; }
        
        public override void Set(string input)
        {
            Parse(input);
        }

        public void Parse(string input)
        {
            // Replaced before parsing, so a failed parse leaves an empty list.
            NoteList = new List<Note>();
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                var note = new Note();
                note.Parse(entity);
                NoteList.Add(note);
            }
        }

        public override string Get()
        {
            return string.Empty;
        }
    }
}
