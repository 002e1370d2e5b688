/*
 * Presents the related fault codes of one diagnostic for one asset. The constructor stores the
 * asset, the service and the diagnostic, and seeds FaultCodes from the diagnostic's RelatedFaults
 * list. Count mirrors that list's size, so replacing the list notifies both. Changing Asset also
 * notifies SubHeaderId, which formats the unit id with a leading hash. The three command
 * properties only store a value and notify; this class never assigns them itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    public class RelatedFaultViewModel : BaseViewModel,IServiceResponse
    {
        #region Private Variable
        private DiagnosticService _dignosticService;
        #endregion

        #region Constructor
        /// <summary>
        /// selectedDiagnostic must not be null, because its RelatedFaults list is read directly.
        /// </summary>
        public RelatedFaultViewModel(DiagnosticService dignosticService,Asset selectedAsset,Diagnostic selectedDiagnostic)
        {
            this.Asset = selectedAsset;
            _dignosticService = dignosticService;
            FaultCodes = selectedDiagnostic.RelatedFaults;
            this.Diagnostic = selectedDiagnostic;

        }
        #endregion

        #region Counter
        /// <summary>
        /// Reads FaultCodes.Count without a null check, so FaultCodes must hold a list before Count
        /// is read.
        /// </summary>
        public override int Count
        {
            get
            {
                return FaultCodes.Count;
            }
        }
        #endregion

        #region Public Properties
        Asset assset;
        public Asset Asset
        {
            get
            {
                return assset;
            }
            set
            {
                if (object.Equals(assset, value))
                    return;

                assset = value;
                // SubHeaderId is derived from Asset, so it is notified together with it.
                OnPropertyChanged(nameof(SubHeaderId));
                OnPropertyChanged(nameof(Asset));

            }
        }

        /// <summary>
        /// On success, replaces FaultCodes with the service's DiagnosticsList, which in turn
        /// notifies Count; a failed response leaves the current list unchanged. Being async void,
        /// it cannot be awaited, and callers return before the data arrives.
        /// </summary>
        async void GetData()
        {
            var response = await _dignosticService.GetRelatedFaultCode(this);

            if (response.IsSuccess)
            {
                FaultCodes = response.Data.DiagnosticsList;
            }
        }

        Diagnostic diagnostic;
        public Diagnostic Diagnostic
        {
            get
            {
                return diagnostic;
            }
            set
            {
                if (object.Equals(diagnostic, value))
                    return;

                diagnostic = value;
                OnPropertyChanged(nameof(Diagnostic));

            }
        }

        List<Diagnostic> faultCodes;
        public List<Diagnostic> FaultCodes
        {
            get
            {
                return faultCodes;
            }
            set
            {
                // For lists, object.Equals compares references, so assigning a new list with the
                // same items still notifies.
                if (object.Equals(faultCodes, value))
                    return;

                faultCodes = value;
                OnPropertyChanged(nameof(Count));
                OnPropertyChanged(nameof(FaultCodes));

            }
        }



        public string SubHeaderTitle
        {
            get
            {
                return AppResources.UNIT;
            }
        }
        public string SubHeaderId
        {
            get
            {
                // A UnitId of 42 gives "#42"; Asset must not be null when this is read.
                return $"#{Asset.UnitId}";
            }
        }
        public override string Title
        {
            get
            {
                return AppResources.TITLE_RELATED_FAULT_CODE;
            }
        }

        ICommand snapshotItemCommand;
        public ICommand SnapshotItemCommand
        {
            get
            {
                return snapshotItemCommand;
            }
            set
            {
                if (object.Equals(snapshotItemCommand, value))
                    return;

                snapshotItemCommand = value;
                OnPropertyChanged(nameof(SnapshotItemCommand));

            }
        }

        ICommand repairItemCommand;
        public ICommand RepairItemCommand
        {
            get
            {
                return repairItemCommand;
            }
            set
            {
                if (object.Equals(repairItemCommand, value))
                    return;

                repairItemCommand = value;
                OnPropertyChanged(nameof(RepairItemCommand));

            }
        }

        ICommand infoItemCommand;
        public ICommand InfoItemCommand
        {
            get
            {
                return infoItemCommand;
            }
            set
            {
                if (object.Equals(infoItemCommand, value))
                    return;

                infoItemCommand = value;
                OnPropertyChanged(nameof(InfoItemCommand));

            }
        }

        #endregion

        #region Service Implementation

        /// <summary>
        /// Both callbacks are empty; results arrive through the awaited response in GetData.
        /// </summary>
        public void Success(BaseEntity entity)
        {

        }

        public void Failure(Error error)
        {

        }


        #endregion


    }
}
