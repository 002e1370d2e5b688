/*
 * Stacks a row holding a TPEntry and an optional icon, a one-unit underline, and a red label
 * below. Text is a two-way bindable mirrored to the inner entry; each edit copies the text, clears
 * the error display and notifies Listener. Checking happens on demand: reading IsError runs
 * GetErrorMessage, shows the first rule broken, and returns true when the flag is set or a rule
 * fails. Subclasses may pass their own TPEntry and override the two hooks that notify Listener.
 */
using System;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// An entry with an optional icon, an underline and a label below it for its error. Reading
    /// IsError checks the text against the entry's rules and shows the first rule it breaks.
    /// </summary>
    public class TPCustomEntry : StackLayout
    {
        /// <summary>
        /// The format the text must have besides not being empty.
        /// </summary>
        public enum ValidationType
        {
            /// <summary>
            /// With None only RequiredMessage and MatchWith apply.
            /// </summary>
            None,
            Email,
            Password,
            Phone
        }

        readonly Image icon;
        readonly BoxView underline;
        readonly Label label;
        /// <summary>
        /// Set only through the IsError setter; HideErrorMessage clears it on every edit.
        /// </summary>
        bool isError;

        public TPCustomEntry() : this(new TPEntry())
        {
        }

        /// <summary>
        /// Lets a subclass supply a derived TPEntry; the public constructor passes a plain one.
        /// </summary>
        protected TPCustomEntry(TPEntry entry)
        {
            Spacing = 0;
            Entry = entry;
            Entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Stays hidden until Icon gets a non-empty value.
            icon = new Image { IsVisible = false, WidthRequest = 24 };
            var iconTap = new TapGestureRecognizer();
            iconTap.Tapped += (sender, e) =>
            {
                if (ShouldClearOnImageClick)
                {
                    // Goes through Text, which pushes to the entry; the entry's TextChanged then
                    // also hides any error.
                    Text = string.Empty;
                }
            };
            icon.GestureRecognizers.Add(iconTap);
            // The normal underline color; the IsError setter and HideErrorMessage restore it.
            underline = new BoxView { HeightRequest = 1, Color = ColorUtils.ToColor("#787a7c") };
            label = new Label { FontSize = 12, TextColor = Color.Red };
            Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Entry, icon } });
            Children.Add(underline);
            Children.Add(label);

            // Text is copied before Listener is told, so the listener reads the new value.
            Entry.TextChanged += (sender, e) =>
            {
                Text = e.NewTextValue;
                // Any edit clears the error, including one set from outside:
                // ResetOperationDialog's IsError and LabelText are wiped by the next keystroke.
                HideErrorMessage();
                OnEntryTextChanged();
            };
            Entry.Completed += (sender, e) => OnEntryCompleted();
        }

        public TPEntry Entry { get; }

        public ICustomEntry Listener { get; set; }

        #region Bindable properties

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(TPCustomEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TPCustomEntry)bindable).Entry.Text = (string)newValue);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            propertyName: nameof(Placeholder),
            returnType: typeof(string),
            declaringType: typeof(TPCustomEntry),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((TPCustomEntry)bindable).Entry.Placeholder = (string)newValue);

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            propertyName: nameof(IsPassword),
            returnType: typeof(bool),
            declaringType: typeof(TPCustomEntry),
            defaultValue: false,
            propertyChanged: (bindable, oldValue, newValue) => ((TPCustomEntry)bindable).Entry.IsPassword = (bool)newValue);

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            propertyName: nameof(Icon),
            returnType: typeof(string),
            declaringType: typeof(TPCustomEntry),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var customEntry = (TPCustomEntry)bindable;
                customEntry.icon.Source = (string)newValue;
                // Null or empty hides the icon.
                customEntry.icon.IsVisible = !string.IsNullOrEmpty((string)newValue);
            });

        /// <summary>
        /// The image beside the entry; null hides it.
        /// </summary>
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Whether a tap on the icon clears the text.
        /// </summary>
        public bool ShouldClearOnImageClick { get; set; }

        /// <summary>
        /// The error shown when the text is empty; none makes the text optional.
        /// </summary>
        public string RequiredMessage { get; set; }

        /// <summary>
        /// Defaults to None, the enum's zero value.
        /// </summary>
        public ValidationType Validation { get; set; }

        /// <summary>
        /// The entry whose text this one must repeat, as a password confirmation does.
        /// </summary>
        public TPCustomEntry MatchWith { get; set; }

        #endregion

        /// <summary>
        /// The text below the entry.
        /// </summary>
        public string LabelText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public Color LabelColor
        {
            get { return label.TextColor; }
            set { label.TextColor = value; }
        }

        public Color UnderlineErrorMessage
        {
            get { return underline.Color; }
            set { underline.Color = value; }
        }

        /// <summary>
        /// Enables only the inner entry, not the whole layout.
        /// </summary>
        public bool IsEnable
        {
            get { return Entry.IsEnabled; }
            set { Entry.IsEnabled = value; }
        }

        /// <summary>
        /// Hides VisualElement.IsFocused with new, so reading it through a base-class reference
        /// gets the layout's own value instead.
        /// </summary>
        public new bool IsFocused => Entry.IsFocused;

        /// <summary>
        /// True when set so, or when the text breaks one of the rules; the broken rule's message
        /// is then shown below the entry.
        /// </summary>
        public bool IsError
        {
            // Reading has a side effect: a broken rule's message is shown. When no rule fails
            // nothing is hidden, so an earlier message stays until the next edit or
            // HideErrorMessage.
            get
            {
                var message = GetErrorMessage();
                if (message != null)
                {
                    ShowErrorMessage(message);
                }
                // A flag set to true with valid text still returns true, with no new message.
                return isError || message != null;
            }
            set
            {
                isError = value;
                // Changes only the flag and the underline; the label text is left as it was.
                UnderlineErrorMessage = value ? Color.Red : ColorUtils.ToColor("#787a7c");
            }
        }

        string GetErrorMessage()
        {
            // Empty text ends the checks here, so an optional empty entry passes even when
            // MatchWith holds text.
            if (string.IsNullOrEmpty(Text))
            {
                // An empty RequiredMessage counts as none.
                return string.IsNullOrEmpty(RequiredMessage) ? null : RequiredMessage;
            }
            if (Validation == ValidationType.Email && !UtilityHelper.IsValidEmail(Text))
            {
                return AppResources.ERROR_INVALID_EMAIL;
            }
            if (Validation == ValidationType.Phone && !UtilityHelper.IsPhoneValid(Text))
            {
                return AppResources.ERROR_INVALID_PHONE_NUMBER;
            }
            // The three password checks run in order and the first one that fails wins, so text
            // that is too short reports length even if it also repeats characters.
            if (Validation == ValidationType.Password)
            {
                if (!UtilityHelper.IsValidPasswordLength(Text))
                {
                    return AppResources.ERROR_PASSWORD_LENGTH;
                }
                if (!UtilityHelper.IsValidPasswordFormat(Text))
                {
                    return AppResources.ERROR_PASSWORD_CONTENT;
                }
                if (!UtilityHelper.HasNoCharacterRepeatMoreThanTwice(Text))
                {
                    return AppResources.ERROR_REPEATING_CHARACTERS;
                }
            }
            // Applies with any Validation and compares case-sensitively: "Abc" against "abc"
            // fails.
            if (MatchWith != null && !string.Equals(Text, MatchWith.Text, StringComparison.Ordinal))
            {
                return AppResources.ERROR_PASSWORDS_DONT_MATCH;
            }
            return null;
        }

        void ShowErrorMessage(string message)
        {
            LabelText = message;
            // Set again because callers may have changed LabelColor.
            LabelColor = Color.Red;
            UnderlineErrorMessage = Color.Red;
        }

        /// <summary>
        /// LabelColor is not reset here.
        /// </summary>
        public void HideErrorMessage()
        {
            isError = false;
            LabelText = string.Empty;
            UnderlineErrorMessage = ColorUtils.ToColor("#787a7c");
        }

        public void SetFocus()
        {
            Entry.Focus();
        }

        public void Clear()
        {
            // Setting Text pushes the empty value to the entry, whose TextChanged also hides the
            // error; the direct call covers text that was already empty.
            Text = string.Empty;
            HideErrorMessage();
        }

        /// <summary>
        /// An override that skips the base call stops Listener from hearing of text changes.
        /// </summary>
        protected virtual void OnEntryTextChanged()
        {
            Listener?.OnCustomEntryTextChanged(Entry);
        }

        /// <summary>
        /// An override that skips the base call stops Listener from hearing that editing finished.
        /// </summary>
        protected virtual void OnEntryCompleted()
        {
            Listener?.OnCustomEntryEditingFinish(Entry);
        }
    }
}
