/*
 * Loads and exposes one case and its notes for binding. The constructor stores the service and
 * case, then starts getCase and getAllNotes without awaiting them, so both requests run at once.
 * getCase swaps in the server's copy of the case and sends a MessagingCenter message to whichever
 * case view the user came from. getAllNotes refills Notes and derives HasNotes and Count from it.
 * Pull-to-refresh repeats both loads, one after the other.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;
using Rendator.Resources;
using Xamarin.Forms;

namespace Rendator
{
    public class NoteViewModel : BaseCaseViewModel, IServiceResponse
    {
        NoteService noteServiceValue;
        NoteService noteService
        {
            get
            {
                return noteServiceValue;
            }
            set
            {
                if (object.Equals(noteServiceValue, value))
                {
                    return;
                }
                noteServiceValue = value;
                OnPropertyChanged();
            }
        }

        bool hasNotes;
        public bool HasNotes
        {
            get
            {
                return hasNotes;
            }
            set
            {
                if (hasNotes == value)
                {
                    return;
                }
                hasNotes = value;
                OnPropertyChanged();
            }
        }

        int count;
        public override int Count
        {
            get
            {
                return count;
            }
            set
            {
                if (count == value)
                {
                    return;
                }
                count = value;
                OnPropertyChanged();
            }
        }

        Case @case;
        public Case Case
        {
            get
            {
                return @case;
            }
            set
            {
                if (Equals(@case, value))
                {
                    return;
                }
                @case = value;
                // SubHeaderId is built from Case.Id, so bindings to it must be told to re-read
                // whenever the case object is replaced.
                OnPropertyChanged(nameof(SubHeaderId));
                OnPropertyChanged();
            }
        }

        public bool ShouldRefreshCaseList;
        public NoteViewModel(NoteService noteService, Case selectedCase)
        {
            Notes = new ObservableCollection<Note>();
            Case = selectedCase;
            this.noteService = noteService;
            // Starts as true until getAllNotes sets it from the fetched list.
            HasNotes = true;
            getCase();
            getAllNotes();
        }

        async Task getAllNotes()
        {
            
            IsBusy = true;
            // Clearing first stops a refresh from appending a second copy of every note.
            Notes.Clear();

            if (Case != null)
            {
                // Fills the "{caseId}" placeholder used to build the request URL. When Case is
                // null, any earlier entry stays.
                kvpForApiUrl["{caseId}"] = Case.Id;
            }

            var response = await noteService.GetAllNotes(this, kvpForApiUrl);
            if (response.IsSuccess)
            {

                foreach (var entity in response.Data.NoteList)
                {
                    Notes.Add(entity);
                }

                // Both values come from the rebuilt list. For example, 3 notes give HasNotes true
                // and Count 3. When the request fails they keep their last values.
                HasNotes = Notes.Count() != 0;
                Count = Notes.Count();
            }
            else
            {
                ShowError(response.Error);
            }
            IsBusy = false;
        }

        public void Success(BaseEntity entity)
        {
        }

        public void Failure(Error error)
        {
        }

        ObservableCollection<Note> notes;
        public ObservableCollection<Note> Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (object.Equals(notes, value))
                {
                    return;
                }
                notes = value;
                OnPropertyChanged();
            }
        }

        public override string Title
        {
            get
            {
                return AppResources.TITLE_NOTE;
            }
        }

        public string SubHeaderTitle
        {
            get
            {
                return AppResources.CASE;
            }
        }

        public string SubHeaderId
        {
            get
            {
                // For a case with Id 42 this yields "#42". A null Case throws here.
                return "#" + Case.Id;
            }
        }

        async private Task getCase() {
            IsBusy = true;
            var response = await new CaseService().GetCase(this, Case.Id);
            if (response.IsSuccess)
            {
                Case = response.Data.Case;
                // Copies this model's flag into a static field on TotalCaseView.
                TotalCaseView.ShouldRefreshCaseList = ShouldRefreshCaseList;
                // At most one message is sent. The map view gets only the unread note count, and
                // the cases-map list gets the whole case. If neither flag is set, nothing is sent.
                if (TotalCaseMapView.IsComingFromCaseMapView)
                {
                    MessagingCenter.Send(this, "message_count_listener", Case.UnReadNoteCount);
                }
                else if (TotalCaseView.IsComingFromCasesMapList)
                {
                    MessagingCenter.Send(this, "update_case_list_for_map", Case);
                }
            }
        }

        public override async void OnPullToRefresh()
        {
            base.OnPullToRefresh();
            // Awaiting the case first means the note request is built from the refreshed case.
            await getCase();
            await getAllNotes();
        }
    }
}
