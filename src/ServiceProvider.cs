/*
 * Bindable view model for one service provider location. Parse fills it from a JSON object, and
 * each setter raises PropertyChanged for itself and for the computed properties that read it, such
 * as Address, ShortTitle, IsOpenStatus and StatusColor. Open or closed status is computed once
 * during Parse from today's hours and the device clock and is not re-evaluated afterwards.
 * Latitude, Longitude and OpeningHours read AddressObj and OperatingHoursList without null checks;
 * the constructor sets both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Rendator.Resources;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Rendator
{
    public class ServiceProvider : BaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts closed and selectable, with miles as the unit and empty address, distance and
        /// hours objects, so Parse can fill them in place and the computed getters do not hit null.
        /// </summary>
        public ServiceProvider()
        {
            IsOpen = false;
            Unit = AppResources.MILES;
            IsSelectable = true;
            ShouldShowMiles = false;
            AddressObj = new Addresses();
            RelativeDistance = new RelativeDistance();
            OperatingHoursList = new List<OperatingHours>();
        }

        /// <summary>
        /// Each setter below returns early on an equal value, so bindings see no change event for a
        /// repeated assignment. String setters compare ordinally, so case differences count as
        /// changes.
        /// </summary>
        string identifier;
        public string id
        {
            get { return identifier; }
            set
            {
                if (string.Equals(identifier, value, StringComparison.Ordinal))
                    return;
                identifier = value;
                OnPropertyChanged("id");
            }
        }

        Addresses addressObj;
        public Addresses AddressObj 
        { 
            get 
            {
                return addressObj;
            } 
            set 
            {
                // Compares with object.Equals. Replacing the address also notifies Latitude,
                // Longitude and Address, because all three read through AddressObj.
                if (Equals(addressObj, value))
                    return;
                
                addressObj = value;
                OnPropertyChanged("Latitude");
                OnPropertyChanged("Longitude");
                OnPropertyChanged("Address");
                OnPropertyChanged("AddressObj");
            } 
        }

        string phone;
        public string Phone
        {
            get { return phone; }
            set
            {
                if (string.Equals(phone, value, StringComparison.Ordinal))
                    return;
                phone = value;
                OnPropertyChanged("Phone");
            }
        }

        string fax;
        public string Fax
        {
            get { return fax; }
            set
            {
                if (string.Equals(fax, value, StringComparison.Ordinal))
                    return;
                fax = value;
                OnPropertyChanged("Fax");
            }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                // ShortTitle is derived from Name, so bindings on it are refreshed as well.
                OnPropertyChanged("ShortTitle");
                OnPropertyChanged("Name");
            }
        }

        bool isOpen;
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                if (isOpen == value)
                    return;
                isOpen = value;
                // IsOpenStatus and StatusColor both read IsOpen, so bindings on them must refresh
                // too.
                OnPropertyChanged("IsOpenStatus");
                OnPropertyChanged("StatusColor");
                OnPropertyChanged("IsOpen");
            }
        }

        bool isListOpen;
        public bool IsListOpen
        {
            get { return isListOpen; }
            set
            {
                if (isListOpen == value)
                    return;
                isListOpen = value;
                OnPropertyChanged("IsListOpen");
            }
        }

        string unit;
        public string Unit
        {
            get { return unit; }
            set
            {
                if (string.Equals(unit, value, StringComparison.Ordinal))
                    return;
                unit = value;
                OnPropertyChanged("Unit");
            }
        }

        double distance;
        public double Distance
        {
            get { return distance; }
            set
            {
                if (distance == value)
                    return;
                distance = value;
                OnPropertyChanged("Distance");
            }
        }

        bool isSelectable;
        public bool IsSelectable
        {
            get { return isSelectable; }
            set
            {
                if (isSelectable == value)
                {
                    return;
                }
                isSelectable = value;
                OnPropertyChanged("IsSelectable");
            }
        }

        bool shouldShowMiles;
        public bool ShouldShowMiles
        {
            get { return shouldShowMiles; }
            set
            {
                if (shouldShowMiles == value)
                    return;
                shouldShowMiles = value;
                OnPropertyChanged("ShouldShowMiles");
            }
        }

        bool hasActiveCases;
        public bool HasActiveCases
        {
            get { return hasActiveCases; }
            set
            {
                if (hasActiveCases == value)
                    return;
                hasActiveCases = value;
                OnPropertyChanged("HasActiveCases");
            }
        }

        /// <summary>
        /// Unlike Address, these have no null check, so AddressObj must be non-null whenever they
        /// are read.
        /// </summary>
        public double Latitude => AddressObj.Latitude;
        public double Longitude => AddressObj.Longitude;

        int activeCaseCount;
        public int ActiveCaseCount
        {
            get { return activeCaseCount; }
            set
            {
                if (activeCaseCount == value)
                    return;
                activeCaseCount = value;
                OnPropertyChanged("ActiveCaseCount");
            }
        }

        /// <summary>
        /// Screens 365 wide or narrower cut the name to 30 characters plus an ellipsis, and wider
        /// ones cut it to 40. A 45-character name on a 360-wide screen shows its first 30
        /// characters and "...". A null Name comes back as null.
        /// </summary>
        public string ShortTitle =>
            Name.Ellipsize(DeviceUtils.GetScreenWidth() <= 365 ? 30 : 40);

        string timeZone;
        public string TimeZone
        {
            get { return timeZone; }
            set
            {
                // Static object.Equals on two strings falls through to string equality, which is
                // ordinal.
                if (Equals(timeZone, value))
                {
                    return;
                }
                timeZone = value;
                OnPropertyChanged("TimeZone");
            }
        }

        /// <summary>
        /// With no operating hours, the status reads call-for-hours in grey whatever IsOpen holds.
        /// Otherwise IsOpen picks open in green or closed in red.
        /// </summary>
        public string IsOpenStatus => !HasOperationHours? AppResources.CALL_FOR_HOURS : (IsOpen ? AppResources.OPEN : AppResources.CLOSED);
        public Color StatusColor => !HasOperationHours ? ColorUtils.ToColor("#666666") : (IsOpen ? ColorUtils.ToColor(Theme.Green) : ColorUtils.ToColor(Theme.Red));
	    public bool HasOperationHours => OperatingHoursList != null && OperatingHoursList.Count != 0;
        public string OperationHoursArrow => !HasOperationHours ? string.Empty : "down_arrow";

        RelativeDistance relativeDistance;
        public RelativeDistance RelativeDistance
        {
            get { return relativeDistance; }
            set
            {
                if (Equals(relativeDistance, value))
                    return;
                relativeDistance= value;
                OnPropertyChanged(nameof(RelativeDistance));
            }
        }

        List<OperatingHours> operatingHoursList;
        /// <summary>
        /// Replacing the list notifies every property that reads it, including Hours and
        /// OpeningHours, which are rebuilt on each read.
        /// </summary>
        public List<OperatingHours> OperatingHoursList
        {
            get { return operatingHoursList; }
            set
            {
                if (Equals(operatingHoursList, value))
                    return;
                operatingHoursList = value;
                OnPropertyChanged(nameof(HasOperationHours));
                OnPropertyChanged(nameof(IsOpenStatus));
                OnPropertyChanged(nameof(StatusColor));
                OnPropertyChanged(nameof(OperationHoursArrow));
                OnPropertyChanged("Hours");
                OnPropertyChanged(nameof(OpeningHours));
                OnPropertyChanged(nameof(OperatingHoursList));
            }
        }

        Dictionary<string, string> hoursList;
        public ReadOnlyDictionary<string, string> Hours
        {
            get
            {
                // Rebuilt into a new dictionary keyed by day on every read. The first entry for a
                // day wins and later duplicates are dropped, so two MON entries keep only the
                // first one's hours string.
                hoursList = new Dictionary<string, string>();
                if (HasOperationHours)
                {
                    foreach (var item in OperatingHoursList)
                    {
                        if (!hoursList.ContainsKey(item.Day))
                        {
                            hoursList[item.Day] = item.OperatingHoursString;
                        }                           
                    }
                    return new ReadOnlyDictionary<string, string>(hoursList);
                }
                return new ReadOnlyDictionary<string, string>(hoursList);
            }
       }

        /// <summary>
        /// Joins the parts even when some are empty, so a missing Street2 leaves a double space
        /// before the comma. Only a null AddressObj gives the unavailable text.
        /// </summary>
        public string Address =>
            AddressObj !=null ?  $"{AddressObj.Street} {AddressObj.Street2}, {AddressObj.City}, {AddressObj.Region} {AddressObj.PostalCode}": AppResources.ADDRESS_UNAVAILABLE;

        /// <summary>
        /// The input must serialize to a JSON object. The address and distance are parsed into the
        /// existing objects, while the hours list is replaced, which raises its notifications. The
        /// provider is marked not selectable after parsing.
        /// </summary>
        public void Parse(JToken input)
        {
            var jsonObject = JObject.Parse(input.ToString());
            id = ParseUtils.StringValue(jsonObject, "id");
            Phone = ParseUtils.StringValue(jsonObject, "phone");
            Fax =ParseUtils.StringValue(jsonObject, "fax");
            Name =ParseUtils.StringValue(jsonObject, "companyName");
            TimeZone = ParseUtils.StringValue(jsonObject, "timezone");
            AddressObj.Parse(jsonObject);
            RelativeDistance.Parse(jsonObject);
            OperatingHoursList = OperatingHours.ParseList(jsonObject);
            IsSelectable = false;
            var localTime = DateTime.Now.ToLocalTime();
            // Rounds to two places, so 3.456 becomes 3.46. The unit comes from the same distance
            // object.
            Distance = (double)Math.Round(RelativeDistance.Value, 2);
            Unit = RelativeDistance.Unit;
            if (OperatingHoursList != null)
            {
                // Matches today's entry by a three-letter upper-case day name; Monday becomes MON.
                var today = OperatingHoursList.Find(x => x.Day == DateTime.Now.DayOfWeek.ToString().ToUpper().Substring(0, 3));
                if (today != null)
                {
                    DateTime openTime, closeTime;
                    // Keeps the text up to and including the first M, so "9:00 AM extra" becomes
                    // "9:00 AM". If there is no M, IndexOf gives -1, the substring is empty and
                    // TryParse leaves DateTime.MinValue.
                    DateTime.TryParse(today.Open.ToUpperInvariant().Substring(0, today.Open.ToUpperInvariant().IndexOf('M') + 1), out openTime);
                    DateTime.TryParse(today.Close.ToUpperInvariant().Substring(0, today.Close.ToUpperInvariant().IndexOf('M') + 1), out closeTime);
                    // Equal open and close times count as open, and that includes both having
                    // failed to parse as MinValue. Otherwise the wrap-aware range check against
                    // local time decides, so hours of 22:00 to 06:00 read as open at 23:00.
                    IsOpen = localTime.IsTimeInBetween(openTime, closeTime) || openTime.Equals(closeTime);
                }
            }
        }

        public override string Get()
        {
            return null;
        }

        /// <summary>
        /// Passes the string through the implicit string-to-JToken conversion into Parse, so it
        /// must hold the text of a JSON object.
        /// </summary>
        public override void Set(string input)
        {
            Parse(input);
        }

        /// <summary>
        /// Only IsListOpen is forced to notify the collection; every other property defers to the
        /// base rule.
        /// </summary>
        public override bool ShouldNotifyCollection(string property)
        {
            if (property.Equals("IsListOpen"))
            {
                return true;
            }
            return base.ShouldNotifyCollection(property);
        }

		public Dictionary<string, string> OpeningHours
		{
			get
			{
			    // Unlike Hours, this gives at most today's single entry, or null when no entry
			    // matches today.
			    var today = OperatingHoursList.Find(x => x.Day == DateTime.Now.DayOfWeek.ToString().ToUpper().Substring(0, 3));
				if (today != null)
				{
					var openingHours = new Dictionary<string, string> ();
					openingHours [today.Day] = today.OperatingHoursString;
					return openingHours;
				}
				return null;
			}
		}

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler before invoking it, so an unsubscribe between the null check and the
        /// call cannot cause a null dereference.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
