/*
 * Backs a snapshots screen for one asset and one of its diagnostics. The constructor keeps the
 * asset for the sub header and copies the diagnostic's snapshot list into Snapshots. Every
 * settable property skips values equal to the current one and otherwise raises PropertyChanged.
 * The three item commands are never created in this class, so code outside it must assign them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Rendator.Resources;

namespace Rendator
{
    class SnapshotsViewModel : BaseViewModel, IServiceResponse
    {
        public SnapshotsViewModel(Asset asset,Diagnostic selectedDiagnostic)
        {
            this.AssetDetails = asset;
            // selectedDiagnostic must not be null, or reading its Snapshots here throws.
            this.Snapshots = selectedDiagnostic.Snapshots;
            this.Diagnostic = selectedDiagnostic;
            
        }
        private Diagnostic _diagnostic;
        public Diagnostic Diagnostic
        {
            get { return _diagnostic; }
            set
            {
                if (Equals(_diagnostic, value))
                    return;
                _diagnostic = value;
                OnPropertyChanged();
            }
        }

        public String SubHeaderTitle
        {
            get { return AppResources.UNIT; }
        }

        public String SubHeaderId
        {
            // For a UnitId of 42 this gives "#42". It reads AssetDetails, so it throws if no asset
            // has been set.
            get { return String.Format("#{0}", AssetDetails.UnitId); }
        }

        public override String Title
        {
            get
            {
                return AppResources.TITLE_SNAPSHOTS;
            }
        }
        private Asset _assetDetails;
        public Asset AssetDetails
        {
            get { return _assetDetails; }
            set
            {
                if (Equals(_assetDetails, value))
                    return;

                _assetDetails = value;
                // SubHeaderId is derived from AssetDetails, so its binding has to be told to
                // refresh whenever the asset is replaced.
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged();

            }
        }
        private List<Snapshot> _snapshots;
        public List<Snapshot> Snapshots
        {
            get { return _snapshots; }
            set
            {
                if (Equals(_snapshots, value))
                    return;
                _snapshots = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Neither IServiceResponse callback acts here; the snapshots come only from the diagnostic
        /// given to the constructor.
        /// </summary>
        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }
        private ICommand _faultItemCommand;
        /// <summary>
        /// No command is built in this class; the getter returns null until one is assigned. The
        /// same holds for RepairItemCommand and InfoItemCommand.
        /// </summary>
        public ICommand FaultItemCommand
        {
            get { return _faultItemCommand; }
            set
            {
                if (Equals(_faultItemCommand, value))
                    return;
                _faultItemCommand = value;
                OnPropertyChanged();
            }
        }
        private ICommand _repairItemCommand;

        public ICommand RepairItemCommand
        {
            get { return _repairItemCommand; }
            set
            {
                if (Equals(_repairItemCommand, value))
                    return;
                _repairItemCommand = value;
                OnPropertyChanged();
            }
        }
        private ICommand _infoItemCommand;
        public ICommand InfoItemCommand
        {
            get { return _infoItemCommand; }
            set
            {
                if (Equals(_infoItemCommand, value))
                    return;
                _infoItemCommand = value;
                OnPropertyChanged();
            }
        }

    }
}
