/*
 * Holds the fields of a new service request form for data binding. Each public property stores one
 * string or flag and raises a property-change notification only when the new value differs from
 * the stored one, so a bound view is not refreshed needlessly. The service is taken through the
 * constructor and kept in a private property, and the page title comes from a resource string.
 */
using System;

using Xamarin.Forms;

using Rendator.Resources;


namespace Rendator
{
	public class NewServiceRequestFormViewModel : BaseViewModel
	{
		ServiceProvierService serviceProviderService;
		String repairReason;
		String complaint;
		String complaintDesc;
		String notes;
		Boolean isUpTimeCenter;
		String providerName;

		public NewServiceRequestFormViewModel(ServiceProvierService ServiceProviderService)
		{
			this.ServiceProviderService = ServiceProviderService;
		}
		/// <summary>
		/// With this constructor the service stays null until something assigns it.
		/// </summary>
		public NewServiceRequestFormViewModel()
		{
			
		}

		ServiceProvierService ServiceProviderService
		{
			get { return serviceProviderService; }
			set
			{
				// object.Equals accepts null on either side, so assigning null twice raises no
				// second event.
				if (object.Equals(serviceProviderService, value))
					return;
				serviceProviderService = value;
				OnPropertyChanged("ServiceProviderService");
			}
		}

		
		public String RepairReason
		{
			get { return repairReason; }
			set
			{
				// string.Equals compares ordinally and is case-sensitive: changing "abc" to "ABC"
				// counts as a change and notifies, while null to null does not.
				if (string.Equals(repairReason, value))
					return;
				repairReason = value;
				OnPropertyChanged("RepairReason");
			}
		}

		public String Complaint
		{
			get { return complaint; }
			set
			{
				if (string.Equals(complaint, value))
					return;
				complaint = value;
				OnPropertyChanged("Complaint");
			}
		}

		public String ComplaintDesc
		{
			get { return complaintDesc; }
			set
			{
				if (string.Equals(complaintDesc, value))
					return;
				complaintDesc = value;
				OnPropertyChanged("ComplaintDesc");
			}
		}

		public String Notes
		{
			get { return notes; }
			set
			{
				if (string.Equals(notes, value))
					return;
				notes = value;
				OnPropertyChanged("Notes");
			}
		}

		public Boolean IsUpTimeCenter
		{
			get { return isUpTimeCenter; }
			set
			{
				if (isUpTimeCenter == value)
					return;
				isUpTimeCenter = value;
				OnPropertyChanged("IsUpTimeCenter");
			}
		}

		public String ProviderName
		{
			get { return providerName; }
			set
			{
				if (string.Equals(providerName, value))
					return;
				providerName = value;
				OnPropertyChanged("ProviderName");
			}
		}

		public override String Title
		{
			get { return AppResources.TITLE_NEW_SERVICE_REQUEST; }
		}
	}

}
