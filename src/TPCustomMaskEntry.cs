/*
 * Wraps a TPMaskEntry and passes its text changes and its completion to an ICustomMaskEntry
 * listener, along with the entry.
 */
namespace Rendator
{
    /// <summary>
    /// A TPCustomEntry whose entry formats its text with a mask.
    /// </summary>
    public class TPCustomMaskEntry : TPCustomEntry
    {
        public TPCustomMaskEntry() : base(new TPMaskEntry())
        {
        }

        public TPMaskEntry tpMaskEntry => (TPMaskEntry)Entry;

        /// <summary>
        /// Declared new: a listener set through a TPCustomEntry-typed reference goes to the base
        /// property, not this one.
        /// </summary>
        public new ICustomMaskEntry Listener { get; set; }

        protected override void OnEntryTextChanged()
        {
            Listener?.OnCustomMaskEntryTextChanged(tpMaskEntry);
        }

        protected override void OnEntryCompleted()
        {
            Listener?.OnCustomMaskEntryEditingFinish(tpMaskEntry);
        }
    }
}
