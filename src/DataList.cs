/*
 * DataList turns a JSON string into lookup data: search filters, reasons for repair, complaints
 * and an OEM call center value. Set rebuilds every list on each call, so earlier contents are
 * discarded; until Set runs, the list properties are null. Get returns an empty string.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
	public class DataList : BaseEntity
	{
		public DataList ()
		{
		}

		public ExtendedObservableCollection<SearchFilter> SearchFilters { get; set; }

		public List<ReasonsForRepairData> ReasonsForRepair { get; set; }

		public List<ComplaintData> Complaints { get; set; }

		public string OEMCallCenter { get; set; }

		public override string Get ()
		{
			return string.Empty;
		}

		public override void Set (string input)
		{
			// The list always begins with a built-in Location filter, opened and with range "50",
			// ahead of any filters from the JSON.
			SearchFilters = new ExtendedObservableCollection<SearchFilter> ();
			SearchFilters.Add (
				new SearchFilter () {
					Filter = "Location",
					IsOpened = true,
					IsLocationType = true,
					Range = "50"
				});
			ReasonsForRepair = new List<ReasonsForRepairData> ();
			Complaints = new List<ComplaintData> ();

			var inputObject = JObject.Parse (input);
			var searchFiltersObject = inputObject ["searchFilters"];
			foreach (var searchFilterObject in searchFiltersObject.Children()) {
				var searchFilter = new SearchFilter ();
				searchFilter.Parse (searchFilterObject);

				// Some OEMs will not be using "specialty services nor tires nor paymenttype nor powersource"
				if (UtilityHelper.IsTorronixOrEllazo () && CheckIfSearchFilterExist(searchFilter.Filter))
					continue;
				
				// Filters from the JSON follow Location in input order. When the UtilityHelper
				// check above is true, the names matched by CheckIfSearchFilterExist are left out.
				SearchFilters.Add (searchFilter);
			}

			var reasonsForRepairObjects = inputObject ["reasonsForRepair"];
			foreach (var reasonsForRepairObject in reasonsForRepairObjects) {
				var reasonsForRepairInfo = new ReasonsForRepairData ();
				reasonsForRepairInfo.Parse (reasonsForRepairObject);
				ReasonsForRepair.Add (reasonsForRepairInfo);
			}

			var complaintObjects = inputObject ["complaints"];
			foreach (var complaintObject in complaintObjects) {
				var complaintInfo = new ComplaintData ();
				complaintInfo.Parse (complaintObject);
				Complaints.Add (complaintInfo);
			}

			OEMCallCenter = ParseUtils.StringValue (inputObject, "oemCallCenter");
		}

		bool CheckIfSearchFilterExist(string filter)
		{
			// Matches are exact and case-sensitive, so "tires" would not be skipped.
			return (filter.Equals ("Tires") || filter.Equals ("Specialty Services") ||
			       filter.Equals ("Payment Types") || filter.Equals ("Power Sources"));
		}
	}
}
