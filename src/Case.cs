using System;
using Newtonsoft.Json.Linq;
using Rendator.Resources;
using TPProAppLib;
using Xamarin.Forms;

namespace Rendator
{
    public static class CaseFactory
    {
        /// <summary>
        /// Picks the subtype before Parse so its overrides apply. The order of checks matters: an
        /// uptime case that also has requestStatus still becomes CaseUptimeCenter.
        /// </summary>
        public static Case GetCase(JToken input)
        {
            Case result;
            if (isUptimeCase(input))
            {
                result = new CaseUptimeCenter();
            }
            else if (IsCaseRequestPendingOrDeclined(input))
            {
                result = new CaseServiceRequest();
            }
            else
            {
                result = new Case();
            }

            result.Parse(input);
            return result;
        }

        private static bool isUptimeCase(JToken input)
        {
            // A missing serviceProvider yields an empty id. Otherwise the id is trimmed and
            // compared without regard to case.
            string serviceProviderId = input["serviceProvider"].IsNullOrEmpty() ? string.Empty : input["serviceProvider"].StringValue("id").Trim();
			return serviceProviderId.Equals(DataListService.OEMCallCenter, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Any non-empty requestStatus, whatever its value, marks a service request.
        /// </summary>
        private static bool IsCaseRequestPendingOrDeclined(JToken input)
        {
            return !(input["requestStatus"].IsNullOrEmpty());
        }
    }

    class CaseClosed: Case
    {
        public CaseClosed()
		{
		}

		/// <summary>
		/// Base defaults are applied first, then the closed-case fields: ATR and invoice shown, ETR
		/// and estimate hidden.
		/// </summary>
		public override void SetCaseCardUI()
		{
			base.SetCaseCardUI();
            this.IsATRShown = true;
            this.IsETRShown = false;
            this.IsInvoiceShown = true;
            this.IsEstimateShown = false;
		}
    }

    class CaseServiceRequest : Case
    {
        public CaseServiceRequest()
        {
        }

        public override void SetCaseCardUI()
        {
			base.SetCaseCardUI();
            this.IsReasonForRepairShown = true;
			this.IsETRShown = false;
			this.IsEstimateShown = false;
            this.IsRequestedAtShown = true;
            this.IsDowntimeShown = false;
            this.IsUnitShown = false;
            this.PageTitle = AppResources.SERVICE_REQUEST_OVERVIEW;
            this.IsRequestDeclined = this.IsRequestDeclined;
        }

        /// <summary>
        /// The cancel button is hidden once the request is declined.
        /// </summary>
        public override bool ShowCancelRequestButton
        {
            get
            {
                return !this.IsRequestDeclined;
            }
        }

        public Color StatusBgColor
        {
            get
            {
                return Color.FromHex("#ffc7c9");
            }
        }

        /// <summary>
        /// Bold text and black status color (below) mark a declined request. Otherwise regular text
        /// in dark grey.
        /// </summary>
        public override StyleType StatusFontStyle
        {
            get
            {
                if (this.IsRequestDeclined)
                {
                    return StyleType.Bold;
                }
                return StyleType.Regular;
            }
        }

        public override Color StatusColor
        {
            get
            {
                if (this.IsRequestDeclined)
                {
                    return Color.FromHex("#000000");
                }
                return Color.FromHex("#333333");
            }
        }

        public override string DisplayTitle
        {
            get
            {
                return AppResources.UNIT;
            }
        }

        public override string DisplayId
        {
            get
            {
                return string.Format(Unit);
            }
        }

        public override string Status
        {
            get
            {
                // Pads the base status with two spaces on each side, e.g. "Pending" becomes "
                // Pending  ".
                return $"  {base.Status}  ";
            }
        }

        public override string CaseStatus
        {
            get
            {
                return AppResources.REQUEST_STATUS;
            }
        }

        /// <summary>
        /// Matches the factory rule that created this type, so callers need not inspect
        /// requestStatus again.
        /// </summary>
        public override bool IsCaseRequestPendingOrDeclined()
        {
            return true;
        }
    }

    class CaseUptimeCenter : Case
    {
        public CaseUptimeCenter()
        {
        }

        /// <summary>
        /// Uptime cases show total downtime in place of status, estimate, ETR and downtime.
        /// </summary>
        public override void SetCaseCardUI()
        {
            base.SetCaseCardUI();
            this.IsETRShown = false;
            this.IsStatusShown = false;
            this.IsEstimateShown = false;
            this.IsDowntimeShown = false;
            this.IsTotalDowntimeShown = true;
        }
    }
}
