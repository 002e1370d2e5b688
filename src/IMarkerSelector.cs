namespace Rendator
{
    /// <summary>
    /// The platform map renderer: selects a pin and redraws the pins.
    /// </summary>
    public interface IMarkerSelector
    {
        void SelectMarker(CustomPin pin);

        void DrawNewPinMap();
    }
}
