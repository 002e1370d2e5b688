/*
 * Callback raised when an item is added to a map list.
 */
namespace Rendator
{
    public interface ITotalAssetMapListener
    {
        void onMapListItemAdded(MapListItem item);
    }
}
