/*
 * Holds an estimate and its invoice details, filled by Set from a JSON string whose keys match the
 * property names, such as "Priority", "InvoiceAmount" and "PO". Amounts and dates stay as strings,
 * and Get returns an empty string.
 */
using ModernHttpClient;
using System.Net.NetworkInformation;
using System.Net.Http;
using Rendator.Resources;
using Newtonsoft.Json.Linq;
namespace Rendator
{
    public class Estimate : BaseEntity
    {
        public Estimate ()
        {

        }

        public int Priority {
            get;
            set;
        }

        public string PDFName {
            get;
            set;
        }

        public string InvoicePDFName {
            get;
            set;
        }

        public string Amount {
            get;
            set;
        }

        public string OrderNumber {
            get;
            set;
        }

        public string Status {
            get;
            set;
        }

        public string PO {
            get;
            set;
        }

        public string Comment {
            get;
            set;
        }

        public string InvoiceAmount {
            get;
            set;
        }

        public string InvoiceID {
            get;
            set;
        }

        public string InvoiceDate {
            get;
            set;
        }

        public string InvoiceVariance {
            get;
            set;
        }

        public override string Get ()
        {
            return string.Empty;
        }

        /// <summary>
        /// Input must be a JSON object string, since JObject.Parse is applied directly. Each field
        /// is read by its capitalized key, and only Priority is read as an integer.
        /// </summary>
        public override void Set (string input)
        {
            var value = JObject.Parse (input);
            Priority = ParseUtils.IntValue (value, "Priority");
            InvoiceAmount = ParseUtils.StringValue (value, "InvoiceAmount");
            InvoiceVariance = ParseUtils.StringValue (value, "InvoiceVariance");
            InvoiceID = ParseUtils.StringValue (value, "InvoiceID");
            InvoiceDate = ParseUtils.StringValue (value, "InvoiceDate");
            Status = ParseUtils.StringValue (value, "Status");
            Amount = ParseUtils.StringValue (value, "Amount");
            OrderNumber = ParseUtils.StringValue (value, "OrderNumber");
            PDFName = ParseUtils.StringValue (value, "PDFName");
            InvoicePDFName = ParseUtils.StringValue (value, "InvoicePDFName");
            PO = ParseUtils.StringValue (value, "PO");
            Comment = ParseUtils.StringValue (value, "Comment");

        }

        /// <summary>
        /// Neither CanEdit nor ShowBottomButtons is read by Set, so the caller must assign them
        /// after parsing.
        /// </summary>
        public bool CanEdit {
            get;
            set;
        }

        public bool ShowBottomButtons {
            get;
            set;
        }
    }
}
