/*
 * Carries a note's message text and its recipients, each recipient given by a user id and a group
 * id.
 */
using System.Collections.Generic;
namespace Rendator
{
    public class ComposeNoteModel
    {
        public ComposeNoteModel()
        {
        }

        public string Message { get; set; }

        /// <summary>
        /// Left null by the constructor until a caller assigns it.
        /// </summary>
        public List<NoteRecipient> Recipients { get; set; }

    }

    public class NoteRecipient
    {
        public NoteRecipient()
        {
        }

        public int UserId { get; set; }

        public int GroupId { get; set; }
    }
}
