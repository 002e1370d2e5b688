/*
 * Display model for a complaint, copied field by field from a ComplaintModel by ModelToEntity. The
 * Get and Set overrides hold no data.
 */
namespace Rendator
{
    public class Complaint : BaseEntity
    {
        public Complaint()
        {
            // Every new complaint starts with the red severity icon, and nothing shown here
            // changes it.
            SeverityIcon = "severity_icon_red";
        }

        public int Priority { get; set; }

        public string SeverityIcon {
            get;
            set;
        }

        public string PriorityColor { get; set; }
        public string Name { get; set; }
        public string Reason { get; set; }
        public string Title { get; set; }
        public string Description {
            get;
            set;
        }
        public string Component { get; set; }
        /// <summary>
        /// True for any non-empty Component, so an empty string hides the component just as null
        /// does.
        /// </summary>
        public bool IsComponentShown
        {
            get
            {
                return !string.IsNullOrEmpty(Component);
            }
        }

        public override string Get()
        {
            return string.Empty;
        }

        public override void Set(string input)
        {
        }

        /// <summary>
        /// Copies six fields. SeverityIcon keeps its constructor default and PriorityColor stays
        /// null. A null model throws on the first read.
        /// </summary>
        public static Complaint ModelToEntity(ComplaintModel model)
        {
            var output = new Complaint();
            output.Name = model.Name;
            output.Description = model.Description;
            output.Priority = model.Priority;
            output.Reason = model.Reason;
            output.Title = model.Title;
            output.Component = model.Component;
            return output;
        }
    }
}
