/*
 * A single callback with no arguments and no result.
 */
namespace Rendator
{
    public interface IAssetOverviewListener
    {
        void ShouldUpdateOpearationHours();
    }
}
