/*
 * Parses a JSON array into Diagnostic objects, each filled by its own Parse. The header overload
 * records Count and CurrentPage from X-Total-Count and X-Page, defaulting to 0, and then delegates
 * to the single-argument Set, which does the parsing.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class DiagnosticsModel : BaseEntity, IHeaderProvider
    {
        public DiagnosticsModel()
        {
            DiagnosticsList = new List<Diagnostic>();
        }

        public int Count { get; set; }

        public int CurrentPage { get; set; }

        public List<Diagnostic> DiagnosticsList { get; set; }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
            // The list is replaced first, so a parse failure leaves it empty rather than holding
            // earlier entries.
            DiagnosticsList = new List<Diagnostic>();
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                var diag = new Diagnostic();
                diag.Parse(entity);
                DiagnosticsList.Add(diag);
            }
        }

        public void Set(string input, Dictionary<string, string> header)
        {
            Count = header.ContainsKey("X-Total-Count") ? int.Parse(header["X-Total-Count"]) : 0;
            CurrentPage = header.ContainsKey("X-Page") ? int.Parse(header["X-Page"]) : 0;
            Set(input);
        }
    }
}
