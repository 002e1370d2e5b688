/*
 * Holds a warranty's number, type, description, dates and PDF link. Parse fills these from a JSON
 * token, and HasPdf reports whether a PDF link is present. UnitId and DisplayUnitId are never set
 * by Parse and must be assigned by the caller.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class Warranty : BaseEntity
    {
        public Warranty()
        {
        }

        public string UnitId
        {
            get;
            set;
        }

        public string WarrantyNumber
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        public string DisplayUnitId
        {
            get;
            set;
        }

        public string PdfSourceUrl
        {
            get;
            set;
        }

        /// <summary>
        /// True only when "source" gave a non-empty URL.
        /// </summary>
        public bool HasPdf
        {
            get
            {
                return !string.IsNullOrEmpty(PdfSourceUrl);
            }
        }

        /// <summary>
        /// The key "oemId" fills WarrantyNumber and "source" fills PdfSourceUrl. Both dates are
        /// stored as formatted strings, not DateTime values.
        /// </summary>
        public void Parse(JToken input)
        {
            WarrantyNumber = ParseUtils.StringValue(input, "oemId");
            Type = ParseUtils.StringValue(input, "type");
            Description = ParseUtils.StringValue(input, "description");
            StartDate = ParseUtils.StringValue(input, "startDate").ToMMDDYYYYDateFormat();
            EndDate = ParseUtils.StringValue(input, "endDate").ToMMDDYYYYDateFormat();
            PdfSourceUrl = ParseUtils.StringValue(input, "source");
        }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
        }
    }
}
