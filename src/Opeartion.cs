/*
 * Builds one maintenance operation row from JSON. Parse reads the text into a JObject, and
 * ConvertToObject fills the display fields: it formats the next and last service dates and
 * readings and maps the status text to a color.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    public class Opeartion
    {
        public Opeartion()
        {
        }

        public int Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Title passed through StringExtension.Ellipsize with a limit of 90.
        /// </summary>
        public string ShortTitle => StringExtension.Ellipsize(Title, 90);

        public string NextPM { get; set; }

        public string LastPM { get; set; }

        public string PMMileage { get; set; }

        public string NextMileage { get; set; }

        public string NextHours { get; set; }

        public Xamarin.Forms.Color StatusColor { get; set; }

        public bool ShouldShowSeparator { get; set; }

        public void Parse(string json)
        {
            var jsonObject = JObject.Parse(json);
            ConvertToObject(jsonObject);
        }

        void ConvertToObject(JToken operation)
        {
            Id = ParseUtils.IntValue(operation, "id");
            Title = ParseUtils.StringValue(operation, "description");
            var status = ParseUtils.StringValue(operation, "status");
            StatusColor = ColorUtils.GetColorForOperationStatus(status);
            // Set to true for every parsed operation, whatever the JSON holds.
            ShouldShowSeparator = true;
            if (!operation.IsNullOrEmpty())
            {
                // Next and last service dates and mileage are filled only when their nested
                // objects are present and not empty; otherwise those properties keep their earlier
                // values.
                var nextService = operation["nextService"];
                if (!nextService.IsNullOrEmpty())
                {
                    NextPM = ParseUtils.StringValue(nextService, "date").ToMMDDYYYYDateFormat();
                    // Mileage reads as the formatted reading, a space, then the unit, all taken
                    // from the nextService object.
                    NextMileage = string.Format("{0} {1}", ParseUtils.StringValue(nextService, "reading").ToCommaFormattedNumber(),ParseUtils.StringValue(nextService, "unit"));
                }
                NextHours = ParseUtils.StringValue(nextService, "engineHours").ToValueUnit(AppResources.HOURS.ToLower());

                var lastService = operation["lastService"];
                if (!lastService.IsNullOrEmpty())
                {
                    LastPM = ParseUtils.StringValue(lastService, "date").ToMMDDYYYYDateFormat();
                    PMMileage = string.Format("{0} {1}", ParseUtils.StringValue(lastService, "reading").ToCommaFormattedNumber(), ParseUtils.StringValue(lastService, "unit"));
                }
            }

        }
    }
}
