/*
 * Callbacks a masked entry raises when its text changes or editing ends.
 */
namespace Rendator
{
    public interface ICustomMaskEntry
    {
        void OnCustomMaskEntryEditingFinish(TPMaskEntry entry);

        void OnCustomMaskEntryTextChanged(TPMaskEntry entry);
    }
}
