using System;
using System.Linq;
using System.Threading.Tasks;

namespace Rendator
{
    /// <summary>
    /// Shows a single note of a case: its date strings, a details toggle, and a layout height
    /// computed from the recipients. The NoteDetails and IsDetailShown setters raise notices for
    /// the properties derived from them. UpdateUnreadNoteCount patches the note's status to "read"
    /// through NoteService, flags NotesView so the notes list reloads, and returns whether the
    /// patch succeeded.
    /// </summary>
    class SingleNoteViewModel : BaseViewModel, IServiceResponse
    {
        Note noteInfo;
        Case caseDetail;
        NoteService noteService;
        bool isDetailShown;

        public SingleNoteViewModel(Case caseDetail, Note note)
        {
			NoteDetails = note;
            this.caseDetail = caseDetail;
            noteService = new NoteService();
        }

        public override string Title
        {
            get
            {
                return Resources.AppResources.TITLE_SINGLE_NOTE;
            }
        }
		
		public Note NoteDetails
		{
			get { return noteInfo; }
            set
            {
				if (Equals(noteInfo, value))
				{
					return;
				}
				noteInfo = value; 
				// These three values are computed from the note, so they must be notified when it
				// changes.
				OnPropertyChanged("HumanizedDateFormat");
				OnPropertyChanged("LongDateFormat");
				OnPropertyChanged("ListHeight");
				OnPropertyChanged("NoteDetails");
            }
		}

		public bool IsDetailShown
		{
			get { return isDetailShown; }
			set
			{
				if (isDetailShown == value)
				{
					return;
				}
				isDetailShown = value;
				OnPropertyChanged("DetailsButtonTitle");
				// The reply button spans two rows while the details are hidden and one row while
				// they are shown.
				OnPropertyChanged("ReplyButtonRowSpan");
				OnPropertyChanged("IsDetailShown");
			}
		}

		public string HumanizedDateFormat
        {
			get
			{
				return NoteDetails.DateTime.ToHumanizedDateTimeFormat();
			}
        }

		public string LongDateFormat
		{
			get
			{
				// The DateTime is converted to a string first and then reformatted by an extension
				// method.
				return NoteDetails.DateTime.ToString().ToLongDateTimeFormat();
			}
		}

		public string DetailsButtonTitle
		{
			get
			{
				return IsDetailShown ? Resources.AppResources.HIDE_DETAILS : Resources.AppResources.VIEW_DETAILS;
			}
		}

		public int ReplyButtonRowSpan
		{
			get
			{
				return IsDetailShown ? 1 : 2;
			}
		}

		public int ListHeight 
		{
			get {
                //Height is calculated on the number of rows visible
                var height = NoteDetails.NoteRecipients.Keys.Count * 35;
                // Each recipient key adds 35. Two keys start at 70. A comma list "a,b,c" splits
                // into 3 parts, and the integer 3/2=1 adds 15. A single 40-character name adds 15.
                // The total is 100.
                foreach (var key in NoteDetails.NoteRecipients.Keys)
                {
                    var users = NoteDetails.NoteRecipients[key];
                    if(!users.Contains(","))
                    {
                        // A single name adds 15 only when it is longer than 35 characters.
                        height += users.Length > 35 ? 15 : 0;
                    }
                    else
                    {
                        height += (users.Split(',').Length/2) * 15;
                    }
                }
                return height;
			}
		}

        public async Task<bool> UpdateUnreadNoteCount()
		{
			//Mark this note as read
			
				var notesPatchModel = new NotesReadPatchModel();
				notesPatchModel.Status = "read";
				var noteReadCountRecord = await noteService.UpdateUnReadNotesCount(caseDetail.Id, NoteDetails.NoteId, notesPatchModel, this);
            
                // The refresh flag is set whether or not the patch succeeded.
                NotesView.ShouldRefreshNotesList = true;
				return noteReadCountRecord.IsSuccess;
        }

		public void Success(BaseEntity entity)
        {

        }

        public void Failure (Error error)
        {

        }
    }
}
