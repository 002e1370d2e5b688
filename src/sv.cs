namespace Rendator
{
    /// <summary>
    /// A group and its items.
    /// </summary>
    public class sv<TGroup, TItems>
    {
        public TGroup group;
        public TItems items;

        public sv(TGroup group, TItems items)
        {
            this.group = group;
            this.items = items;
        }
    }
}
