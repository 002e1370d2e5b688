/*
 * Callbacks of a note view in compose mode: adding groups and recipients, deleting one, and editor
 * height changes.
 */
namespace Rendator
{
    public interface INoteViewComposeMode
    {
        void OnAddNewGroup();

        void OnAddRecepient();

        void OnRecepientDelete(Recepient recepient);

        void OnEditorHeightChanged(double height);
    }
}
