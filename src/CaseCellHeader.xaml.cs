/*
 * Header row of a case cell: a stack layout whose service provider, diagnostic, notes and
 * follow-up taps are forwarded, with the bound case and the tapped view, to a static listener
 * shared by every header. It also exposes its inner controls and two bindable colours, both
 * defaulting to #0375a8, so owning code can restyle them. A screen installs the listener before
 * use and removes it through RemoveListener, which matches by type.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Rendator
{
    public partial class CaseCellHeader : StackLayout
    {
        /// <summary>
        /// Separate from CaseCell.Listener, so a screen handling both rows must assign each one.
        /// </summary>
        public static ICaseListener Listener;

        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(
            "TitleColor", typeof(Color), typeof(Color), Color.FromHex("#0375a8"), BindingMode.TwoWay);

        public CaseCellHeader()
        {
            InitializeComponent();
            // Starts bound to itself; the click handlers cast the context with as, so they pass
            // null to the listener whenever it is not a Case.
            BindingContext = this;
        }

        public CachedImage StatusButton
        {
            get
            {
                return statusButton;
            }
            set
            {
                if (Object.Equals(statusButton, value))
                {
                    return;
                }
                statusButton = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read-only: the diagnostic indicator can be reached and changed but not replaced.
        /// </summary>
        public SeverityIndicator DignosticButton
        {
            get
            {
                return diagnosticButton;
            }
        }

        public Color TitleColor
        {
            get
            {
                return (Color)GetValue(TitleColorProperty);
            }
            set
            {
                // Equal colours are skipped, avoiding a redundant set and an extra change
                // notification.
                if (Object.Equals(TitleColor, value))
                {
                    return;
                }

                SetValue(TitleColorProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ServiceProviderColorProperty = BindableProperty.Create(
            "ServiceProviderColor", typeof(Color), typeof(Color), Color.FromHex("#0375a8"), BindingMode.TwoWay);
        public Color ServiceProviderColor
        {
            get
            {
                return (Color)GetValue(ServiceProviderColorProperty);
            }
            set
            {
                if (Object.Equals(ServiceProviderColor, value))
                {
                    return;
                }

                SetValue(ServiceProviderColorProperty, value);
                OnPropertyChanged();
            }
        }

        public TPLabel ServiceProviderLabel
        {
            get
            {
                return serviceProviderLabel;
            }
            set
            {
                if (Object.Equals(serviceProviderLabel, value))
                {
                    return;
                }
                serviceProviderLabel = value;
                OnPropertyChanged();
            }
        }

        public TPLabel CaseNumber
        {
            get
            {
                return caseNumber;
            }
            set
            {
                if (Object.Equals(caseNumber, value))
                {
                    return;
                }
                caseNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Exposes the note indicator, whose updateNotesCount can be called to refresh the unread
        /// badge.
        /// </summary>
        public NoteIndicator NoteButton
        {
            get
            {
                return noteIndicator;
            }
        }

        /// <summary>
        /// Each click handler follows the same pattern: nothing happens without a listener,
        /// otherwise the bound context and the tapped view are passed on.
        /// </summary>
        void onServiceProviderClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnServiceProviderClicked(caseEntity, sender);
            }
        }

        void onDiagnosticClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnDiagnosticClicked(caseEntity, sender);
            }
        }
        void onNotesClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnNotesClicked(caseEntity, sender);
            }
        }
        void onFollowupClicked(object sender, EventArgs e)
        {
            if (Listener != null)
            {
                var caseEntity = this.BindingContext as Case;
                Listener.OnFollowupClicked(caseEntity, sender);
            }
        }
        /// <summary>
        /// Nulls the shared listener only when its runtime type equals the given screen's type, so
        /// leaving one screen does not clear a listener installed by another screen type.
        /// </summary>
        public static void RemoveListener(Object screen)
        {
            if (CaseCellHeader.Listener != null && CaseCellHeader.Listener.GetType() == screen.GetType())
            {
                CaseCellHeader.Listener = null;
            }
        }
    }
}
