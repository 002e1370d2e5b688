/*
 * Holds one diagnostic and the asset it belongs to so a page can bind to them, along with four
 * commands the page can invoke. The constructor fills Asset and Item through SetOverViewData, and
 * each setter raises a change notification only when the value really differs. The sub-header
 * number is computed from Asset, so the Asset setter also announces SubHeaderId to keep the bound
 * text in step.
 */
using System;
using System.Windows.Input;
using Rendator.Resources;

namespace Rendator
{
    public class DiagnosticOverviewViewModel : BaseViewModel, IServiceResponse
    {
        private Diagnostic _item;

        private Asset _asset;

        private ICommand _snapshotItemCommand;

        private ICommand _faultItemCommand;

        private ICommand _repairItemCommand;

        private ICommand _infoItemCommand;

        public DiagnosticOverviewViewModel(DiagnosticService diagnosticService, Diagnostic diagnostic, Asset asset)
        {
            // Goes through the property setters rather than the fields, so bindings receive Item
            // and Asset notifications from the start.
            SetOverViewData(diagnostic, asset);
        }

        private void SetOverViewData(Diagnostic diagnostic, Asset asset)
        {
            Asset = asset;
            Item = diagnostic;
        }

        public override String Title
        {
            get { return AppResources.TITLE_DIAGNOSTIC_OVERVIEW; }
        }

        public String SubHeaderTitle
        {
            get { return AppResources.UNIT; }
        }

        public String SubHeaderId
        {
            // Prefixes the asset's unit id with a hash, so UnitId 17 gives "#17"; reading this
            // while Asset is null throws a NullReferenceException.
            get { return String.Format("#{0}", Asset.UnitId); }
        }

        public Diagnostic Item
        {
            get { return _item; }
            set
            {
                // The static Equals handles a null on either side, so assigning null twice or the
                // same instance again raises no notification.
                if (Equals(_item, value))
                {
                    return;
                }
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        public Asset Asset
        {
            get { return _asset; }
            set
            {
                if (Equals(_asset, value))
                {
                    return;
                }
                _asset = value;
                // SubHeaderId has no field of its own and is derived from Asset, so it must be
                // announced here or the header would keep showing the old unit number.
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged("Asset");
            }
        }

        /// <summary>
        /// Success - 'Diagnostic Overview'
        /// </summary>
        /// <param name="entity"></param>
        public void Success(BaseEntity entity)
        {
        }

        /// <summary>
        /// Failure - 'Diagnostic Overview'
        /// </summary>
        /// <param name="error"></param>
        public void Failure(Error error)
        {
        }

        /// <summary>
        /// The four command properties share one pattern: assigning a new command raises a
        /// notification, so a button bound before the assignment picks up the new command.
        /// </summary>
        public ICommand SnapshotItemCommand
        {
            get { return _snapshotItemCommand; }
            set
            {
                if (Equals(_snapshotItemCommand, value))
                {
                    return;
                }
                _snapshotItemCommand = value;
                OnPropertyChanged("SnapshotItemCommand");
            }
        }

        public ICommand FaultItemCommand
        {
            get { return _faultItemCommand; }
            set
            {
                if (Equals(_faultItemCommand, value))
                {
                    return;
                }
                _faultItemCommand = value;
                OnPropertyChanged("FaultItemCommand");
            }
        }

        public ICommand RepairItemCommand
        {
            get { return _repairItemCommand; }
            set
            {
                if (Equals(_repairItemCommand, value))
                {
                    return;
                }
                _repairItemCommand = value;
                OnPropertyChanged("RepairItemCommand");
            }
        }

        public ICommand InfoItemCommand
        {
            get { return _infoItemCommand; }
            set
            {
                if (Equals(_infoItemCommand, value))
                {
                    return;
                }
                _infoItemCommand = value;
                OnPropertyChanged("InfoItemCommand");
            }
        }
    }
}
