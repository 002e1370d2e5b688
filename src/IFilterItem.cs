/*
 * Callback raised when a filter item's selection changes.
 */
namespace Rendator
{
    public interface IFilterItem
    {
        void OnItemSelectionChange(FilterItem item);
    }
}
