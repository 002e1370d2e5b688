/*
 * A toolbar item that removes itself from its page's ToolbarItems when IsVisible turns false and
 * adds itself back when it turns true. The last page seen is kept, so a later change still finds
 * it even when Parent is no longer that page. A change made before any page is known is ignored.
 */
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A toolbar item that can be hidden: while IsVisible is false it is taken off its page's
    /// toolbar.
    /// </summary>
    public class TPBindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            propertyName: nameof(IsVisible),
            returnType: typeof(bool),
            declaringType: typeof(TPBindableToolbarItem),
            defaultValue: true,
            propertyChanged: (bindable, oldValue, newValue) => ((TPBindableToolbarItem)bindable).UpdateVisibility());

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// The page last seen as Parent.
        /// </summary>
        Page page;

        void UpdateVisibility()
        {
            // Keeps the cached page when Parent is not a Page.
            page = Parent as Page ?? page;
            if (page == null)
            {
                return;
            }
            // The Contains check stops a duplicate add; Add appends, so a re-shown item moves
            // after the page's other items.
            if (IsVisible && !page.ToolbarItems.Contains(this))
            {
                page.ToolbarItems.Add(this);
            }
            else if (!IsVisible && page.ToolbarItems.Contains(this))
            {
                // The Contains check makes repeated hides do nothing.
                page.ToolbarItems.Remove(this);
            }
        }
    }
}
