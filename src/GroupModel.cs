/*
 * Builds an observable list of Group objects from recipient data. NotesDataConverter turns the
 * input into Recipient entries, these are grouped by their group's company name, and each group is
 * handed to Group.Parse. Get returns an empty string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rendator.Converter;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class GroupModel : BaseEntity
    {
        public GroupModel()
        {
            GroupList = new ObservableCollection<Group>();
        }

        public ObservableCollection<Group> GroupList { get; set; }
        
        public override void Set(string input)
        {
            Parse(input);
        }

        public void Parse(string input)
        {
            // Each parse assigns a new collection rather than clearing the old one, so code
            // holding the previous collection does not see the new groups.
            GroupList = new ObservableCollection<Group>();
            List<Recipient> recipients = NotesDataConverter.AllRecepients(input);
            var allItems = recipients.GroupBy(x => x.group.companyName);
            foreach (var objGroup in allItems)
            {
                var group = new Group();
                group.Parse(objGroup);
                GroupList.Add(group);
            }
        }

        public override string Get()
        {
            return string.Empty;
        }
    }
}
