/*
 * Parses a JSON array into ServiceProvider objects and marks each as selectable and as showing
 * miles. The header overload also records Count and CurrentPage from X-Total-Count and X-Page, 0
 * when a header is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class ServiceProviderModel : BaseEntity, IHeaderProvider
    {
        public ServiceProviderModel()
        {
            ServiceProviderList = new List<ServiceProvider>();
        }

        public int Count { get; set; }

        public int CurrentPage { get; set; }

        public List<ServiceProvider> ServiceProviderList { get; set; }
        
        public override void Set(string input)
        {
            Parse(input);
        }

        public void Parse(string input)
        {
            ServiceProviderList = new List<ServiceProvider>();
            var root = JArray.Parse(input);
            foreach (var entity in root.Children())
            {
                var sp = new ServiceProvider();
                sp.Parse(entity);
                // Both flags are set after Parse, so they are true for every entry this model
                // produces, whatever Parse assigned.
                sp.IsSelectable = true;
                sp.ShouldShowMiles = true;
                ServiceProviderList.Add(sp);
            }
        }

        public override string Get()
        {
            return string.Empty;
        }

        public void Set(string input, Dictionary<string, string> header)
        {
            // int.Parse throws if a header value is not a whole number, and this happens before
            // the body is parsed.
            Count = header.ContainsKey("X-Total-Count") ? int.Parse(header["X-Total-Count"]) : 0;
            CurrentPage = header.ContainsKey("X-Page") ? int.Parse(header["X-Page"]) : 0;
            Parse(input);
        }
    }
}
