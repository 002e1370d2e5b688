/*
 * Callbacks raised when a panel slides down or up.
 */
namespace Rendator
{
    public interface ISlidingPanel
    {
        void onSlideDown();

        void onSlideUp();
    }
}
