// Stands in for the platform map renderer of the app's TPMap: the native map would select a pin's
// marker and report the tap back; here selecting a pin is that tap, and there is nothing to draw.
namespace Rendator.Phone
{
    public class MapRenderer : IMarkerSelector
    {
        readonly TPMap map;

        public MapRenderer(TPMap map)
        {
            this.map = map;
        }

        public void SelectMarker(CustomPin pin)
        {
            map.OnMarkerClick(pin);
        }

        public void DrawNewPinMap()
        {
        }
    }
}
