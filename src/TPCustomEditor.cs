/*
 * A frame with padding 4 and no shadow around a TPEditor. Its two-way Text is mirrored both ways:
 * typing copies into Text, and setting Text writes to the editor. The echo stops because setting
 * an equal value raises no further change. The frame's IsEnabled is passed on to the editor.
 */
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// A framed multi-line editor with a placeholder.
    /// </summary>
    public class TPCustomEditor : Frame
    {
        public TPCustomEditor()
        {
            Padding = 4;
            HasShadow = false;
            Editor = new TPEditor();
            // Each keystroke copies into the bindable Text, which pushes the value out to a
            // two-way binding.
            Editor.TextChanged += (sender, e) => Text = e.NewTextValue;
            // The frame's enabled state is the editor's: a disabled frame does not stop typing.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IsEnabled))
                {
                    Editor.IsEnabled = IsEnabled;
                }
            };
            Content = Editor;
        }

        public TPEditor Editor { get; }

        /// <summary>
        /// The same editor instance as Editor, under a second name.
        /// </summary>
        public TPEditor TpEditor => Editor;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(TPCustomEditor),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TPCustomEditor)bindable).Editor.Text = (string)newValue);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
