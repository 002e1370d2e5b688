namespace Rendator
{
    /// <summary>
    /// Font style of the app's text controls; the platform renderers map it to a font.
    /// </summary>
    public enum StyleType
    {
        Regular,
        Bold,
        New,
        Normal
    }
}
