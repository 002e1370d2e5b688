namespace Rendator
{
    /// <summary>
    /// Kinds of MapListItem: a case or an asset pin, or a service provider pin.
    /// </summary>
    public static class ItemType
    {
        public const int Case = 1;
        public const int Asset = 1;
        public const int ServiceProvider = 2;
    }
}
