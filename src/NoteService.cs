/*
 * Wraps the case notes and messages endpoints. Each method builds a relative path and hands it,
 * with CustomHeaders, an empty response model and the listener, to the inherited GetAsync,
 * PostAsync, PutAsync or DeleteAsync, then returns that result unchanged. Case-scoped calls take a
 * kvp dictionary that goes with a path template to GetFormattedApiUrl, while the others build the
 * path with string.Format. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rendator
{
    public class NoteService : BaseService
    {
        #region #Constructor

        public NoteService()
        {
        }

        #endregion

        #region #Get

        public async Task<DataTransferObject<GroupModel>> GetAllGroups(IServiceResponse listener, Dictionary<string, string> kvp)
        {
            // The template contains {caseId}; the template and kvp go to GetFormattedApiUrl, and
            // its return value becomes the request path.
            string API_URL = "api/cases/{caseId}/recipients";
            API_URL = GetFormattedApiUrl(API_URL, kvp);

            return await GetAsync<GroupModel>(API_URL, CustomHeaders, new GroupModel(), listener);
        }

        public async Task<DataTransferObject<NotesModel>> GetAllNotes(IServiceResponse listener, Dictionary<string, string> kvp)
        {
            string API_URL = "api/cases/{caseId}/notes";
            API_URL = GetFormattedApiUrl(API_URL, kvp);

            return await GetAsync<NotesModel>(API_URL, CustomHeaders, new NotesModel(), listener);
        }

        /// <summary>
        /// Uses the same notes path as GetAllNotes, and param is handed to PostAsync unchanged as
        /// the request body.
        /// </summary>
        public async Task<DataTransferObject<Note>> SendNote(object param, IServiceResponse listener, Dictionary<string, string> kvp)
        {
            string API_URL = "api/cases/{caseId}/notes";
            API_URL = GetFormattedApiUrl(API_URL, kvp);

            return await PostAsync<Note>(API_URL, CustomHeaders, param, new Note(), listener);
        }

        public async Task<DataTransferObject<NotesModel>> UpdateUnReadNotesCount(string caseId, int noteId, NotesReadPatchModel notesReadPatchModel, IServiceResponse listener)
        {
            // For caseId "7" and noteId 3 the path is api/cases/7/notes/3; the caller supplies the
            // whole body model.
            return await PutAsync<NotesModel>(string.Format("api/cases/{0}/notes/{1}", caseId, noteId), CustomHeaders, notesReadPatchModel, new NotesModel(), listener);
        }

        public async Task<DataTransferObject<NotesModel>> UpdateMessageStatusAsRead(string noteId, IServiceResponse listener)
        {
            // The body is built here with Status "read", so callers pass only the message id; for
            // example, "12" gives api/messages/12.
            NotesReadPatchModel notesReadPatchModel = new NotesReadPatchModel();
            notesReadPatchModel.Status = "read";

            return await PutAsync<NotesModel>
                (
                    string.Format("{0}/{1}", "api/messages", noteId),
                    CustomHeaders,
                    notesReadPatchModel,
                    new NotesModel(),
                    listener
                );
        }

        public async Task<DataTransferObject<NotesModel>> DeleteMessage(string noteId, IServiceResponse listener)
        {
            // Uses the same api/messages/{id} path as the read update, sent as a DELETE with no
            // body.
            return await DeleteAsync<NotesModel>
                (
                    string.Format("{0}/{1}", "api/messages", noteId),
                    CustomHeaders,
                    new NotesModel(),
                    listener
                );
        }

        public async Task<DataTransferObject<UnReadMessages>> GetMessagesStatus(IServiceResponse listener)
        {
            // Not case-scoped, so it needs no kvp or path formatting.
            string API_URL = "api/messages/status";

            return await GetAsync<UnReadMessages>(API_URL, CustomHeaders, new UnReadMessages(), listener);
        }

        #endregion
    }
}
