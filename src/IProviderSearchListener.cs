/*
 * Callback raised with a search filter when a provider cell is tapped.
 */
namespace Rendator
{
    public interface IProviderSearchListener
    {
        void OnProviderCellTapped(SearchFilter filter);
    }
}
