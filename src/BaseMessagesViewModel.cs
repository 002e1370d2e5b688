/*
 * Holds the case, asset and note a message screen works with and loads each by id through the
 * case, asset and note services, passing itself as the response callback. Every loader awaits its
 * call, copies the data into the matching Selected property only on success and returns the
 * success flag, so on failure the earlier selection stays. Setters raise a change notification
 * only when the value actually changes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rendator
{
   public class BaseMessagesViewModel : BaseViewModel, IServiceResponse
    {
        private Case selectedCase;

        public BaseMessagesViewModel()
        {
        }

        public Case SelectedCase
        {
            get { return selectedCase; }
            set
            {
                // Equals(object, object) treats two nulls as equal, so clearing an already empty
                // selection raises no notification.
                if (Equals(selectedCase, value))
                    return;

                selectedCase = value;
                OnPropertyChanged("SelectedCase");
            }
        }

        public async Task<bool> getCaseObject(string caseId)
        {
            var result = await new CaseService().GetCase(this, caseId);
            if (result.IsSuccess)
            {
                SelectedCase = result.Data.Case;
            }
            return result.IsSuccess;
        }

        public async Task<bool> getServiceRequestObject(string caseId)
        {
            // Differs from getCaseObject only in the service call; both store into SelectedCase,
            // so whichever load finishes last decides the selection.
            var result = await new CaseService().GetServiceRequest(this, caseId);
            if (result.IsSuccess)
            {
                SelectedCase = result.Data.Case;
            }
            return result.IsSuccess;
        }

        private Asset selectedAsset;

        public Asset SelectedAsset
        {
            get { return selectedAsset; }
            set
            {
                if (Equals(selectedAsset, value))
                    return;

                selectedAsset = value;
                OnPropertyChanged("SelectedAsset");
            }
        }

        public async Task<bool> getAssetObject(string assetId)
        {
            var result = await new AssetService().GetAsset(this, assetId);
            if (result.IsSuccess)
            {
                SelectedAsset = result.Data;
            }
            return result.IsSuccess;
        }

        private Note selectedNote;

        public Note SelectedNote
        {
            get { return selectedNote; }
            set
            {
                if (Equals(selectedNote, value))
                    return;

                selectedNote = value;
                OnPropertyChanged("SelectedNote");
            }
        }

        public async Task<bool> getNote(string caseId)
        {
            // Get Notes by CaseId
            kvpForApiUrl["{caseId}"] = caseId;
            // The shared kvpForApiUrl entry for the {caseId} placeholder is overwritten before the
            // call and left set afterwards, so it holds the last id passed in.
            var result = await new NoteService().GetAllNotes(this, kvpForApiUrl);
            // Select the last item in the list
            if (result.IsSuccess && result.Data != null && result.Data.NoteList != null && result.Data.NoteList.Count > 0)
            {
                // With three notes the index is 3 - 1 = 2; an empty or missing list leaves
                // SelectedNote as it was while the method still returns success.
                SelectedNote = result.Data.NoteList[result.Data.NoteList.Count - 1];
            }
            return result.IsSuccess;
        }


        public async Task<bool> SetMessageStatusAsRead(string messageId)
        {
            // Only the success flag is returned; no property of this view model changes.
            var result = await new NoteService().UpdateMessageStatusAsRead(messageId, this);
            return result.IsSuccess;
        }

        public async Task<bool> DeleteMessage(string messageId)
        {
            var result = await new NoteService().DeleteMessage(messageId, this);
            return result.IsSuccess;
        }

        /// <summary>
        /// Server Callback
        /// </summary>
        public void Failure(Error error)
        {
        }

        /// <summary>
        /// Server Callback
        /// </summary>
        public void Success(BaseEntity entity)
        {
        }

        public override void OnPullToRefresh()
        {
            base.OnPullToRefresh();
        }
    }
}
