/*
 * Callbacks for a note composer: reset the select-all box, show a message, finish.
 */
namespace Rendator
{
    public interface IComposeNote
    {
        void ResetSelectAllCheckbox();

        void ShowToastMessage(string message);

        void OnComplete();
    }
}
