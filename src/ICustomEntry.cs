/*
 * Two callbacks, each given the TPEntry whose editing finished or whose text changed.
 */
namespace Rendator
{
    public interface ICustomEntry
    {
        void OnCustomEntryEditingFinish(TPEntry entry);

        void OnCustomEntryTextChanged(TPEntry entry);
    }
}
