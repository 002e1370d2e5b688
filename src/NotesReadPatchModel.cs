namespace Rendator
{
    /// <summary>
    /// Body that marks a note or message as read.
    /// </summary>
    public class NotesReadPatchModel
    {
        public string Status { get; set; }
    }
}
