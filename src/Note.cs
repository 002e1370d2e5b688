/*
 * Holds a message note for data binding and raises PropertyChanged when a value really changes.
 * Setters that feed computed properties also raise change events for those dependents. Parse
 * converts a JSON token into a note model and copies the id, read status, sender, message and send
 * time from it. It then builds recipient text grouped by company, with ungrouped recipients listed
 * last. The colors, font style and the shortened sender title are derived from the read status,
 * the device type and the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using ModernHttpClient;
using System.Net.NetworkInformation;
using System.Net.Http;
using Rendator.Resources;
using Rendator.Converter;
using Plugin.Connectivity;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    public class Note : BaseEntity, INotifyPropertyChanged
    {

        public Note ()
        {
        }

        /// <summary>
        /// Every setter follows the same pattern: an equal value returns early with no event, and a
        /// new value is stored before any notification is raised.
        /// </summary>
        public int SenderGroupId
        {
            get
            {
                return _senderGroupId;
            }
            set
            {
                if (_senderGroupId == value)
                    return;

                _senderGroupId = value;
                OnPropertyChanged ("SenderGroupId");
            }
        }

        public int SenderUserId {
            get {
                return _senderUserId;
            }
            set {
                if (_senderUserId == value)
                    return;

                _senderUserId = value;
                OnPropertyChanged ("SenderUserId");
            }
        }

        /// <summary>
        /// IsNewNote, TitleColor, DateColor, SenderColor and FontStyle all depend on this value, so
        /// each one is notified when the status changes.
        /// </summary>
        public Enum.NoteType Status { 

            get{ return _noteType; }
            set
            {
                if (_noteType == value)
                    return;

                _noteType = value;
                OnPropertyChanged ("IsNewNote");
                OnPropertyChanged ("TitleColor");
                OnPropertyChanged ("DateColor");
                OnPropertyChanged ("SenderColor");
                OnPropertyChanged ("FontStyle");
                OnPropertyChanged ("Status");
            }
        }

        public string Sender {
            get {
                return _sender;
            }
            // SenderTitle is computed from Sender, so it is notified as well.
            set {
                if (String.Equals (_sender, value, StringComparison.Ordinal))
                    return;

                _sender = value;
                OnPropertyChanged ("SenderTitle");
                OnPropertyChanged ("Sender");
            }
        }

        public string SenderGroup {
            get {
                return _senderGroup;
            }
            set {
                if (String.Equals (_senderGroup, value, StringComparison.Ordinal))
                    return;

                _senderGroup = value;
                OnPropertyChanged ("SenderGroup");
            }
        }

        public string SenderEmail {
            get {
                return _senderEmail;
            }
            set {
                if (String.Equals (_senderEmail, value, StringComparison.Ordinal))
                    return;

                _senderEmail = value;
                OnPropertyChanged ("SenderEmail");
            }
        }

        public string Recipients {
            get {
                return _recipients;
            }

            set {
                if (String.Equals (_recipients, value, StringComparison.Ordinal))
                    return;

                _recipients = value;
                OnPropertyChanged ("Recipients");
            }
        }
        public Dictionary<string, string> NoteRecipients {
            get {
                return _noteRecipients;
            }
            // Object.Equals compares dictionaries by reference here, so assigning a different
            // dictionary with the same contents still raises the event.
            set {
                if (Object.Equals (_noteRecipients, value))
                    return;

                _noteRecipients = value;
                OnPropertyChanged ("NoteRecipients");
            }
        }
        public string Description {
            get {
                return _description;
            }
            set {
                if (string.Equals (_description, value, StringComparison.Ordinal))
                    return;
                _description = value;
                OnPropertyChanged ("Description");
            }
        }

        public DateTime DateTime {
            get {
                return _dateTime;
            }

            // FormattedDate and FormattedTime are computed from this value, so both are notified.
            set {
                if (Object.Equals (_dateTime, value))
                    return;

                _dateTime = value;
                OnPropertyChanged ("FormattedDate");
                OnPropertyChanged ("FormattedTime");
                OnPropertyChanged ("DateTime");
            }

        }

        public string FormattedDate {
            get {

                return DateTimeExtension.ToOnlyTimeOrMMDDYYYYFormat (DateTime);
            }

        }

        /// <summary>
        /// Angle brackets are added first. On an Android phone, a title longer than 24 characters
        /// keeps its first 12 and last 12 characters joined by "...". For example, a 40-character
        /// title becomes 27 characters.
        /// </summary>
        public string SenderTitle {

            get { 
                var senderTitle = String.Format ("<{0}>", Sender);
                if (senderTitle.Length > 24 && Xamarin.Forms.Device.Idiom != TargetIdiom.Tablet && DeviceUtils.GetOS ().Equals ("ANDROID")) {
                    senderTitle = senderTitle.Substring (0, 12) + "..." + senderTitle.Substring (senderTitle.Length - 12, 12);
                }
                return senderTitle;
            }
            
        }

        public bool IsNewNote {

            get {

                return Status == Enum.NoteType.Unread;
            }

        }

        public string FormattedTime {

            get {

                return string.Format ("{0:h:mm tt}", DateTime);
            }

        }

        /// <summary>
        /// Unread notes use black for the title and date and a colored sender, while read notes use
        /// greys.
        /// </summary>
        public Color TitleColor {

            get {
                if (IsNewNote)
                    return Color.FromHex ("#000000");

                return Color.FromHex ("#333333");
            }
        }

        public Color DateColor {

            get {
                if (IsNewNote)
                    return Color.FromHex ("#000000");

                return Color.FromHex ("#666666");
            }
        }

        public Color SenderColor {

            get {
                if (IsNewNote)
                    return Color.FromHex ("#0375a8");

                return Color.FromHex ("#666666");
            }
        }

        public StyleType FontStyle {

            get {

                return IsNewNote ? StyleType.New : StyleType.Normal;
            }
        }


        /// <summary>
        /// Backing fields for the notifying properties above.
        /// </summary>
        int _senderGroupId;
        int _senderUserId;
        Rendator.Enum.NoteType _noteType;
        string _sender;
        string _senderGroup;
        string _senderEmail;
        string _recipients;
        Dictionary<string, string> _noteRecipients;
        string _description;
        DateTime _dateTime;
        int _noteId;

        public int NoteId {
            get {
                return _noteId;
            }
            set {
                if (_noteId == value)
                    return;

                _noteId = value;
                OnPropertyChanged ("NoteId");
            }
        }

        public override string Get () {
            return string.Empty;
        }

        /// <summary>
        /// Only the "id" field is read; all other note fields come from Parse.
        /// </summary>
        public override void Set (string input) {
            var value = JObject.Parse (input);
            NoteId = ParseUtils.IntValue (value, "id");
        }

        public void Parse (JToken input) {
            
            // Every field except NoteId and Status is taken from this converted model, not from
            // the raw token.
            var note = NotesDataConverter.Convert (Convert.ToString (input));
            NoteId = ParseUtils.IntValue (input, "id");
            // sentAt is replaced with the local time as a string, and later turned back into a
            // DateTime using the current culture's format.
            note.sentAt = Convert.ToString (ParseUtils.StringValue (input, "sentAt").ToLocalDateTime ());

            // Status is Read only for a case-insensitive "read"; any other text makes it Unread.
            Status = ParseUtils.StringValue (input, "status").ToLower ()
                .Equals ("read") ? Enum.NoteType.Read : Enum.NoteType.Unread;

            if (note.sender != null) {
                if (note.sender.user != null) {
                    // The first and last names are joined by a non-breaking space.
                    Sender = string.Format ("{0}\u00A0{1}", note.sender.user.firstName, note.sender.user.lastName);
                    SenderUserId = note.sender.user.id;
                    SenderEmail = note.sender.user.email;
                }
                if (note.sender.group != null) {
                
                    SenderGroupId = note.sender.group.id;
                    SenderGroup = note.sender.group.companyName;
                }
            }
            Description = note.message;
            DateTime = Convert.ToDateTime (note.sentAt);
            // The recipient dictionary is rebuilt here. Recipients is only appended to, and on the
            // first call its null value concatenates as an empty string.
            NoteRecipients = new Dictionary<string, string> ();

            // Only recipients with a group are grouped here, by company name. Each group's text is
            // appended with no separator between groups.
            var recipientsByCompany = from recipient in note.recipients
                              where recipient.@group != null
                              group recipient by recipient.@group.companyName;

            foreach (var s in recipientsByCompany) {
                Recipients = Recipients + GetFormattedRecipients (s.ToList (), s.Key);
            }

            var noGroups =
                note.recipients.Where (y => y.group == null).ToList ();

            // Recipients without a group come last, under the NO_GROUP resource name. If there are
            // none, an empty string is appended.
            Recipients = Recipients + GetFormattedRecipients (noGroups, AppResources.NO_GROUP);
        }

        /// <summary>
        /// For a non-empty list, user names are joined with commas, the trailing comma is removed
        /// and a dictionary entry is added. For example, users A and B in group "X" give
        /// NoteRecipients["X"] = "&lt;A,B&gt;" and return "X &lt;A,B&gt;". Recipients with no user
        /// are skipped, so a group with none gives "X &lt;&gt;". An empty or null list returns an
        /// empty string and adds no entry.
        /// </summary>
        private string GetFormattedRecipients (List<Recipient> recipients, string groupName) {
            if (recipients != null && recipients.Count > 0) {
                var builder = new StringBuilder ();
                foreach (var recipient in recipients) {
                    if (recipient.user != null) {
                        builder.AppendFormat ("{0}{1}", recipient.user.ToString (), ",");
                    }
                }

                var cleanString = builder.ToString ();
                if (cleanString.EndsWith (","))
                    cleanString = cleanString.Remove (builder.ToString ().LastIndexOf (','));
                // Dictionary.Add throws if the group name is already a key.
                NoteRecipients.Add (groupName, String.Format ("<{0}>", cleanString));
                return string.Format ("{0} <{1}>", groupName, cleanString);
            }
            return string.Empty;
        }




        /// <summary>
        /// The event's backing field is kept out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged (string propertyName) {

            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot leave a null delegate to invoke.
            var eh = this.PropertyChanged;
            if (eh != null) {

                eh.Invoke (this, new PropertyChangedEventArgs (propertyName));
            }

        }
    }
}
