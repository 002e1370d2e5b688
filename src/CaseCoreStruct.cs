/*
 * Parses parts of a JSON node into small value classes: an address with an optional location, a
 * relative distance with an optional origin, and a list of operating hours. Each Parse takes the
 * parent node and looks up its own key itself. When that key is missing or empty, the fields keep
 * their defaults, with zero coordinates and null strings.
 */
using Rendator.Resources;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class Addresses
    {
        public Addresses()
        {
        }

        public string Street { get; set; }

        public string Street2 { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string PostalCode { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Expects the parent node, not the address node itself.
        /// </summary>
        public void Parse(JToken root)
        {
            JToken address = root["address"];
            if (address.IsNullOrEmpty())
            {
                return;
            }

            Street = address.StringValue("street");
            Street2 = address.StringValue("street2");
            City = address.StringValue("city");
            Region = address.StringValue("region");
            PostalCode = address.StringValue("postalCode");

            //Location
            JToken location = address["location"];
            // Without a location, Latitude and Longitude stay 0.
            if (!location.IsNullOrEmpty())
            {
                Latitude = location.DoubleValue("lat");
                Longitude = location.DoubleValue("lon");
            }
        }
    }

    public class RelativeDistance
    {
        public RelativeDistance()
        {
        }

        public string Unit { get; set; }
        public decimal Value { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public void Parse(JToken root)
        {
            JToken relativeDistance = root["relativeDistance"];
            if (relativeDistance.IsNullOrEmpty())
            {
                return;
            }

            Unit = relativeDistance.StringValue("unit");
            // Read as a decimal, while the origin coordinates are read as doubles.
            Value = relativeDistance.DecimalValue("value");
            JToken origin = relativeDistance["origin"];

            if (!origin.IsNullOrEmpty())
            {
                Latitude = origin.DoubleValue("lat");
                Longitude = origin.DoubleValue("lon");
            }
        }
    }

    public class OperatingHours
    {
        public OperatingHours()
        {
        }


        public OperatingHours(string day, string open, string close)
        {
            this.Day = day;
            this.Open = open;
            this.Close = close;
        }

        public string Day { get; set; }

        public string Open { get; set; }

        public string Close { get; set; }

        /// <summary>
        /// Returns an empty list when operatingHours is missing, so callers never get null.
        /// </summary>
        public static System.Collections.Generic.List<OperatingHours> ParseList(JToken root)
        {
            JToken list = root["operatingHours"];
            var hoursList = new System.Collections.Generic.List<OperatingHours>();

            if (list == null)
            {
                return hoursList;
            }

            foreach (JToken item in list.Children())
            {
                // Day keeps its first three characters in upper case, for example "Monday" gives
                // "MON"; a day shorter than three characters makes Substring throw. Open and Close
                // go through ToValdiatedLocalTime.
                var hour = new OperatingHours
                {
                    Day = item.StringValue("day").Substring(0, 3).ToUpper(),
                    Open = item.StringValue("open")
                    .ToValdiatedLocalTime(),

                    Close = item.StringValue("close").ToValdiatedLocalTime()
                };

                hoursList.Add(hour);
            }

            return hoursList;
        }

        public string OperatingHoursString
        {
            get
            {
                // Joins Open and Close with " - " and ends with a trailing space.
                return $"{Open} - {Close} ";
            }
        }
    }
}
