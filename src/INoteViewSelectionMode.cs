/*
 * Callbacks of a note view in selection mode: the limit check, select all, checkbox and list
 * toggles, group choice and search text.
 */
namespace Rendator
{
    public interface INoteViewSelectionMode
    {
        bool IsMaxLimitReached(int selectedCount, bool isAllSelected);

        void OnSelectAllRecepient(bool isSelected);

        bool OnCheckboxToggle();

        void OnAllGroupsSelection(Group group);

        bool OnToggleRecepientsList();

        void OnSearchEntryTextChanged(string text);
    }
}
