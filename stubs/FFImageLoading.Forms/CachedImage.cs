// Stand-in for the FFImageLoading.Forms package, which the registry does not serve: a CachedImage is
// a plain Xamarin.Forms Image here.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
