/*
 * Presents the estimate and invoice figures of one case, and lets the user approve or decline the
 * estimate or open its PDFs. The constructor builds an Estimate from the case through Setmodel and
 * derives from its status whether editing and the approve/decline buttons are allowed. It then
 * wires four commands. Approve and decline confirm with a dialog, send a patch with the edited PO
 * and comment, and on success lock the form and set a new status and priority. Most bindable
 * properties read and write fields of EstimateEntity, so replacing that object re-notifies every
 * property derived from it.
 */
using System;
using System.Windows.Input;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    /// <summary>
    /// Description : Response model For Estimate
    /// Date        : 14-May 2016
    /// </summary>
    public class EstimateViewModel : BaseCaseViewModel, IServiceResponse
    {
        #region Fields

        /// <summary>
        /// Backing field for SelectedCase; SubHeaderId is derived from it.
        /// </summary>
        private Case _selectedCase;

        private ICommand _approvedClicked;

        private ICommand _declineClicked;

        private ICommand _RO_PDFClicked;

        private ICommand _Invoice_PDFClicked;

        /// <summary>
        /// Holds the state behind CanEdit, ShowBottomButtons, FormatedComment, FormatedPO,
        /// EstimateStatus and EstimateStatusPriority; none of those has a field of its own.
        /// </summary>
        private Estimate _estimateEntity;

        private readonly EstimateService _estimateService;

        private LayoutOptions _editTextUi;

        #endregion

        #region Constructor

        /// <summary>
        /// Description : Constructore to invoke necesarry filed and set initial data
        /// Date        : 14-May 2016
        /// </summary>
        public EstimateViewModel(EstimateService estimateService, Case selectedCase)
        {
            // The service and case are stored before the commands are built; the command bodies
            // use the estimateService parameter and selectedCase captured from here.
            this._estimateService = estimateService;
            SelectedCase = selectedCase;
            // EstimateEntity must exist before Setmodel and before any property below that reads
            // or writes it, since they all dereference it.
            EstimateEntity = new Estimate();
            // Setmodel already copies the case's EstimateStatus into the entity, so the
            // EstimateStatus assignment that follows finds an equal value and raises no
            // notification.
            Setmodel(caseData: selectedCase);

            //Estimate Status
            this.EstimateStatus = selectedCase.EstimateStatus;

            //Edit Text UI
            EditTextUI = LayoutOptions.FillAndExpand;

            //Can Edit
            CanEdit = (this.EstimateStatus.ToLowerInvariant() != AppResources.APPROVED.ToLowerInvariant());

            //Should show bottom button for accepting reject estimate
            ShowBottomButtons = this.EstimateStatus.ToLowerInvariant() != AppResources.APPROVED.ToLowerInvariant() &&
                this.EstimateStatus.ToLowerInvariant() != AppResources.DECLINED.ToLowerInvariant();

            //Command
            ApprovedClicked = new Command(async () =>
            {
                // The whole approve flow is skipped unless the user confirms the dialog.
                if (await DialogUtils.instance().showDialogWithPostiveButton(title: AppResources.APPROVE, message: AppResources.WARNING_CANCEL_ESTIMATE_APPROVE, okButtonTitle: "OK", cancelButtonTitle: "CANCEL"))
                {
                    App.CurrentApp.ShowLoader();
                    // Fills the {versionId} and {caseId} placeholders of the shared URL map from
                    // the case before the request; both commands write the same keys.
                    kvpForApiUrl["{versionId}"] = selectedCase.Version.ToString();
                    kvpForApiUrl["{caseId}"] = selectedCase.Id;
                    // The patch carries the PO and comment as currently edited in EstimateEntity,
                    // not the values first read from the case.
                    DataTransferObject<Case> OTransferObject = await estimateService.UpdateEstimate(clientData: new PatchModel
                    {
                        ApprovalStatus = "approved",
                        Comments = EstimateEntity.Comment,
                        POnumber = EstimateEntity.PO,
                        VersionNumber = selectedCase.Version
                    }, listener: this, kvp: kvpForApiUrl, entity: SelectedCase);

                    // On success the form is locked and the buttons hidden; on failure nothing
                    // local changes and the error is shown.
                    if (OTransferObject.IsSuccess)
                    {
                        CanEdit = false;
                        ShowBottomButtons = false;
                        //Priority
                        EstimateStatusPriority = 3;

                        //Status
                        EstimateStatus = string.Format(" {0} ", AppResources.APPROVED);

                        //Update UI
                        EditTextUI = LayoutOptions.Fill;

                        //Entries
                        FormatedPO = selectedCase.POnumber = EstimateEntity.PO;
                        // FormatedPO and FormatedComment receive values equal to what
                        // EstimateEntity already holds, so their setters return early without
                        // notifying; the visible effect is copying the PO back into the case's
                        // POnumber.
                        FormatedComment = EstimateEntity.Comment;
                    }
                    else
                        ShowError(OTransferObject.Error);

                    // The loader is hidden after either branch, once the request has returned.
                    App.CurrentApp.HideLoader();
                }
            });

            // Same sequence as approve, with a "declined" status, priority 1 instead of 3, and
            // EditTextUI left at FillAndExpand.
            DeclineClicked = new Command(async () =>
            {
                if (await DialogUtils.instance().showDialogWithPostiveButton(title:
                   AppResources.DECLINE, message: AppResources.WARNING_CANCEL_ESTIMATE_DECLINE, okButtonTitle: "OK", cancelButtonTitle: "CANCEL"))
                {
                    App.CurrentApp.ShowLoader();
                    kvpForApiUrl["{versionId}"] = selectedCase.Version.ToString();
                    kvpForApiUrl["{caseId}"] = selectedCase.Id;
                    DataTransferObject<Case> OTransferObject = await estimateService.UpdateEstimate(clientData: new PatchModel
                    {
                        ApprovalStatus = "declined",
                        Comments = EstimateEntity.Comment,
                        POnumber = EstimateEntity.PO,
                        VersionNumber = selectedCase.Version
                    }, listener: this, kvp: kvpForApiUrl, entity: SelectedCase);

                    if (OTransferObject.IsSuccess)
                    {
                        CanEdit = false;
                        ShowBottomButtons = false;
                        EstimateStatusPriority = 1;
                        EstimateStatus = string.Format(" {0} ", AppResources.DECLINED);

                        //Entries
                        FormatedPO = selectedCase.POnumber = EstimateEntity.PO;
                        FormatedComment = EstimateEntity.Comment;
                    }
                    else
                        ShowError(OTransferObject.Error);

                    App.CurrentApp.HideLoader();
                }
            });

            // Opens the repair-order document URL taken from the case in Setmodel.
            RO_PDFClicked = new Command(() =>
            {
                openPDF(EstimateEntity.PDFName);
            });

            // Opens the invoice document URL taken from the case in Setmodel.
            Invoice_PDFClicked = new Command(() =>
            {
                openPDF(EstimateEntity.InvoicePDFName);
            });
        }
        #endregion

        #region set Properties
        /// <summary>
        /// Stored on EstimateEntity, so a replaced entity changes this value; the EstimateEntity
        /// setter raises this property's notification for that reason.
        /// </summary>
        public bool CanEdit
        {
            get { return EstimateEntity.CanEdit; }
            set
            {
                if (CanEdit == value)
                    return;

                EstimateEntity.CanEdit = value;
                OnPropertyChanged(nameof(CanEdit));
            }
        }

        public bool ShowBottomButtons
        {
            get { return EstimateEntity.ShowBottomButtons; }
            set
            {
                if (ShowBottomButtons == value)
                    return;

                EstimateEntity.ShowBottomButtons = value;
                OnPropertyChanged(nameof(ShowBottomButtons));
            }
        }

        /// <summary>
        /// Also raises SubHeaderId because that string is built from the case id.
        /// </summary>
        public Case SelectedCase
        {
            get { return this._selectedCase; }
            set
            {
                if (object.Equals(this._selectedCase, value))
                    return;

                this._selectedCase = value;
                OnPropertyChanged("SubHeaderId");
                OnPropertyChanged("SelectedCase");
            }
        }

        public ICommand ApprovedClicked
        {
            get { return this._approvedClicked; }
            protected set
            {
                if (object.Equals(this._approvedClicked, value))
                    return;

                this._approvedClicked = value;
                OnPropertyChanged(nameof(ApprovedClicked));
            }
        }

        public ICommand DeclineClicked
        {
            get { return this._declineClicked; }
            protected set
            {
                if (object.Equals(this._declineClicked, value))
                    return;

                this._declineClicked = value;
                OnPropertyChanged(nameof(DeclineClicked));
            }
        }

        public ICommand RO_PDFClicked
        {
            get { return this._RO_PDFClicked; }
            protected set
            {
                if (object.Equals(this._RO_PDFClicked, value))
                    return;

                this._RO_PDFClicked = value;
                OnPropertyChanged(nameof(RO_PDFClicked));
            }
        }

        public ICommand Invoice_PDFClicked
        {
            get { return this._Invoice_PDFClicked; }
            protected set
            {
                if (object.Equals(this._Invoice_PDFClicked, value))
                    return;

                this._Invoice_PDFClicked = value;
                OnPropertyChanged(nameof(Invoice_PDFClicked));
            }
        }

        /// <summary>
        /// Every property that reads through the entity is notified here, because swapping the
        /// object changes all of them at once.
        /// </summary>
        public Estimate EstimateEntity
        {
            get { return this._estimateEntity; }
            set
            {
                if (object.Equals(this._estimateEntity, value))
                    return;

                this._estimateEntity = value;
                OnPropertyChanged(nameof(CanEdit));
                OnPropertyChanged(nameof(ShowBottomButtons));
                OnPropertyChanged(nameof(FormatedComment));
                OnPropertyChanged(nameof(FormatedPO));
                OnPropertyChanged(nameof(EstimateStatus));
                OnPropertyChanged(nameof(EstimateStatusColor));
                OnPropertyChanged(nameof(StatusTextColor));
                OnPropertyChanged(nameof(EstimateStatusPriority));
                OnPropertyChanged(nameof(EstimateEntity));
            }
        }

        /// <summary>
        /// Description : Open the pdf viewer
        /// Date        : 15-May 2016
        /// </summary>
        private void openPDF(string url)
        {
            // Only a URL that passes the helper's format check is handed to the platform to open;
            // anything else, including an empty name, shows the PDF-path error dialog.
            if (UtilityHelper.IsUrlWellFormatted(url))
            {
                Device.OpenUri(new Uri(url));
            }
            else
            {
                DialogUtils.instance().show(strTitle: AppResources.MODAL_TITLE_ERROR, strMessage: AppResources.ERROR_PDF_PATH);
            }
        }

        #endregion

        #region Webservice call
        /// <summary>
        /// Description : fetch Data from the succes method
        /// Date        : 15-May 2016
        /// </summary>
        private async void GetData()
        {
            // On success the fetched estimate replaces the whole entity, which notifies all
            // dependent properties; on failure the current entity is kept and nothing is shown.
            DataTransferObject<Estimate> OTransferObject = await this._estimateService.GetEstimate(listener: this, caseId: SelectedCase.Id);
            if (OTransferObject.IsSuccess)
            {
                EstimateEntity = OTransferObject.Data;
            }
        }
        #endregion

        #region Public Properties
        public override string Title
        {
            get { return AppResources.TITLE_ESTIMATE; }
        }

        /// <summary>
        /// Description : Comment for Estimate
        /// Date        : 15-May 2016
        /// </summary>
        /// <dayStatus : pass Estimate Comment Status>
        /// <returns: Comment String></returns>
        public string FormatedComment
        {
            get { return EstimateEntity.Comment; }
            set
            {
                if (string.Equals(FormatedComment, value,StringComparison.Ordinal))
                    return;
                EstimateEntity.Comment = value;
                OnPropertyChanged("FormatedComment");
            }
        }

        /// <summary>
        /// Description : PO for Estimate
        /// Date        : 15-May 2016
        /// </summary>
        /// <dayStatus : pass Estimate PO Status>
        /// <returns: PO String></returns>
        public string FormatedPO
        {
            get { return EstimateEntity.PO; }
            set
            {
                if (string.Equals(FormatedPO, value, StringComparison.Ordinal))
                    return;
                EstimateEntity.PO = value;
                OnPropertyChanged(nameof(FormatedPO));
            }
        }

        public LayoutOptions EditTextUI
        {
            get { return this._editTextUi; }
            set
            {
                if (object.Equals(this._editTextUi, value))
                    return;

                this._editTextUi = value;
                OnPropertyChanged(nameof(EditTextUI));
            }
        }

        public string EstimateStatus
        {
            // Also raises EstimateStatusColor and StatusTextColor because both are computed from
            // this value.
            get { return EstimateEntity.Status; }
            set
            {
                if (string.Equals(EstimateStatus, value, StringComparison.Ordinal))
                    return;

                EstimateEntity.Status = value;
                OnPropertyChanged("EstimateStatusColor");
                OnPropertyChanged("StatusTextColor");
                OnPropertyChanged(nameof(EstimateStatus));
            }
        }

        public Color EstimateStatusColor
        {
            // Null or empty status gives a transparent badge; any other text is mapped by
            // ColorUtils.
            get { return string.IsNullOrEmpty(EstimateStatus) ? Color.Transparent : ColorUtils.GetColorForApprovalStatus(EstimateStatus); }
        }

        public Color StatusTextColor
        {
            // Text is white only when the status color is exactly gray; every other color,
            // transparent included, uses a fixed dark hex color.
            get { return EstimateStatusColor == Color.Gray ? Color.White : Color.FromHex("#333333"); }
        }

        public int EstimateStatusPriority
        {
            // Set to 3 on approval and 1 on decline; the initial value is copied from the case.
            get { return EstimateEntity.Priority; }
            set
            {
                if (EstimateStatusPriority == value)
                    return;
                EstimateEntity.Priority = value;
                OnPropertyChanged(nameof(EstimateStatusPriority));
            }
        }
        #endregion

        #region API Methods
        /**
     * fetch success response model
     * Date        : 15-May 2016
     * <param name = "entity"> Entity object</param>     
     * <returns></returns>
     **/
        public void Success(BaseEntity entity)
        {

        }

        /// <summary>
        /// fetch error response from api,
        /// if Backend error send custom message
        /// Date        : 15-May 2016
        /// <param name = "error"> Error object</param>
        /// </summary>
        /// <returns></returns>
        public void Failure(Error error)
        {

        }
        #endregion

        #region END Text Methods       

        public void Setmodel(Case caseData)
        {
            // Copies case fields into the entity that the view binds to; it writes the existing
            // EstimateEntity rather than creating a new one.
            EstimateEntity.Amount = caseData.Estimate;
            EstimateEntity.InvoiceID = !string.IsNullOrEmpty(caseData.InvoiceId) ? caseData.InvoiceId : string.Empty;
            EstimateEntity.InvoiceAmount = caseData.Invoice;
            EstimateEntity.InvoiceDate = caseData.InvoiceDate;
            EstimateEntity.Priority = caseData.Priority;
            EstimateEntity.Status = caseData.EstimateStatus;
            //Decimal
            decimal iEstimate;
            // Amounts are parsed as en-US text with currency symbol, thousands separators and
            // decimal point allowed, so "$1,200.50" gives 1200.50. A sign is not allowed, and any
            // text that fails to parse leaves the value at 0.
            decimal.TryParse(EstimateEntity.Amount, System.Globalization.NumberStyles.AllowCurrencySymbol | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.CultureInfo("en-US"), out iEstimate);
            decimal iInvoiceAmt;
            decimal.TryParse(EstimateEntity.InvoiceAmount, System.Globalization.NumberStyles.AllowCurrencySymbol | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowDecimalPoint, new System.Globalization.CultureInfo("en-US"), out iInvoiceAmt);

            //Invariance calculation
            EstimateEntity.InvoiceVariance = string.Format("{0:0.0#}", getInvariance(invoice: iInvoiceAmt, estiamte: iEstimate));
            // Positive variances get a leading plus. Estimate 1000 and invoice 1100 give 10,
            // formatted "10.0" and shown as "+10.0". Invoice 950 gives "-5.0", and estimate 300
            // with invoice 301 gives "+0.33".
            EstimateEntity.InvoiceVariance = Convert.ToDecimal(EstimateEntity.InvoiceVariance) > 0 ? string.Format("{0}{1}", "+", EstimateEntity.InvoiceVariance) : EstimateEntity.InvoiceVariance;
            EstimateEntity.Comment = caseData.ApprovalComment;
            // The repair-order number is shown with a leading "#", or empty when the case has
            // none.
            EstimateEntity.OrderNumber = !string.IsNullOrEmpty(caseData.ROnumber) ? string.Format("#{0}", caseData.ROnumber) : string.Empty;

            EstimateEntity.PDFName = caseData.ROUrl;
            EstimateEntity.InvoicePDFName = caseData.InvoiceUrl;
            EstimateEntity.PO = caseData.POnumber;
            EstimateEntity.Comment = caseData.ApprovalComment;
            //PO & Comment
            if (!caseData.isEstimatePending())
            {
                // Once the estimate is no longer pending, a missing PO or comment is shown as
                // "none" instead of blank. While it is pending they stay empty so the user can
                // enter them.
                EstimateEntity.PO = string.IsNullOrEmpty(caseData.POnumber) ? "none" : caseData.POnumber;
                EstimateEntity.Comment = string.IsNullOrEmpty(caseData.ApprovalComment) ? "none" : caseData.ApprovalComment;
            }
        }

        private decimal getInvariance(decimal invoice, decimal estiamte)
        {
            // Percentage change of invoice over estimate; an estimate of 0 or below yields 0
            // instead of dividing by zero.
            return estiamte > 0 ? ((invoice - estiamte) / estiamte) * 100 : 0;
        }
        #endregion

        #region Sub Header Property
        /// <summary>
        /// Description : Sub Header Title
        /// Date        : 08-June 2016
        /// </summary>
        public string SubHeaderTitle
        {
            get { return AppResources.CASE; }
        }

        /// <summary>
        /// Description : Sub Header Id
        /// Date        : 08-June 2016
        /// </summary>
        public string SubHeaderId
        {
            // Prefixes the case id with "#", for example id 123 gives "#123".
            get { return string.Format("#{0}", SelectedCase.Id); }
        }
        #endregion
    }
}
