namespace Rendator
{
    /// <summary>
    /// Base of every model. Set parses a server reply into the model, and Get gives the model back
    /// as text. It has no public properties, so the request bodies derived from it carry only
    /// their own fields.
    /// </summary>
    public abstract class BaseEntity
    {
        public abstract string Get();

        public abstract void Set(string input);

        /// <summary>
        /// Whether a change of this property must redraw the collection holding the entity.
        /// </summary>
        public virtual bool ShouldNotifyCollection(string property)
        {
            return false;
        }
    }
}
