/*
 * Drives a compose-note screen. The constructor starts an async fetch that fills AllGroups and
 * then applies any pre-selected groups; the user picks a group in the picker (SelectedGroup),
 * edits its recipients, and SaveState commits it into Groups. Send checks the input and posts
 * every selected recipient of every committed group with the message text. SelectedGroup is the
 * group open in the picker, SelectedGroupForEdit is the committed group whose recipient summary is
 * shown, and the list heights are recomputed as multiples of ROW_HEIGHT whenever either changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Rendator.Resources;
using Rg.Plugins.Popup.Services;

namespace Rendator
{
    public class ComposeNoteViewModel : BaseViewModel, IGroup, IServiceResponse
    {
        /// <summary>
        /// Receives toasts, the select-all checkbox reset and the completion callback; the
        /// constructor never checks it for null, and it is called without a check.
        /// </summary>
        IComposeNote listener;
        /// <summary>
        /// Set only by ResetNotes after a successful send, so every later Send command does
        /// nothing.
        /// </summary>
        bool isSendComplete;
        private readonly NoteService _noteService;

        public ComposeNoteViewModel(NoteService noteService, IComposeNote listener, List<Group> preSelectedList, Case SelectedCase)
        {
            this.SelectedCase = SelectedCase;
            IsBusy = true;
            AllGroups = new ObservableCollection<Group>();
            this.preSelectedList = preSelectedList;
            _noteService = noteService;
            // A non-empty pre-selected list means the screen answers existing recipients, so the
            // title becomes the reply text; null or empty gives the new-note title.
            Title = (preSelectedList != null && preSelectedList.Count > 0) ? AppResources.REPLY : AppResources.TITLE_NEW_NOTE;
            this.listener = listener;
            // Runs without awaiting; AllGroups and the pre-selected groups are filled in later,
            // when the service responds.
            GetDataFromService();
            GroupsHeight = ROW_HEIGHT;
            RecepientsHeight = ROW_HEIGHT;
            // The full recipient list takes the screen height minus a fixed 270 units.
            AllRecepientsHeight = DeviceUtils.GetScreenHeight() - 270;
            EditorHeight = 200;
            Groups = new ObservableCollection<Group>();
            saveNewCommand = new Command(() =>
            {
                SaveState();
            });
        }
        ObservableCollection<Group> groups;

        public ObservableCollection<Group> Groups
        {
            get
            {
                return groups;
            }

            set
            {
                if (object.Equals(groups, value))
                {
                    return;
                }

                groups = value;
                // Send is raised too, so bindings fetch a fresh command from its getter, which
                // builds a new Command on each read.
                OnPropertyChanged(nameof(Send));
                OnPropertyChanged();
            }
        }

        ObservableCollection<Group> allGroups;

        public ObservableCollection<Group> AllGroups
        {
            get
            {
                return allGroups;
            }

            set
            {
                if (object.Equals(allGroups, value))
                {
                    return;
                }

                allGroups = value;
                OnPropertyChanged();
            }
        }

        Group selectedGroup;

        public Group SelectedGroup
        {
            get
            {
                return selectedGroup;
            }

            set
            {
                if (object.Equals(selectedGroup, value))
                {
                    return;
                }

                selectedGroup = value;
                // ShouldShowAllOption's getter and the ToggleAllGroups command both depend on
                // whether a group is selected, so their bindings must re-read.
                OnPropertyChanged(nameof(ShouldShowAllOption));
                OnPropertyChanged(nameof(ToggleAllGroups));
                OnPropertyChanged();
            }
        }

        Group selectedGroupForEdit;

        public Group SelectedGroupForEdit
        {
            get
            {
                return selectedGroupForEdit;
            }

            set
            {
                if (object.Equals(selectedGroupForEdit, value))
                {
                    return;
                }

                selectedGroupForEdit = value;
                OnPropertyChanged(nameof(SelectedGroupForEditList));
                OnPropertyChanged(nameof(ShouldShowAddRecepeitButton));
                OnPropertyChanged();
            }
        }

        Case selectedCase;

        public Case SelectedCase
        {
            get
            {
                return selectedCase;
            }

            set
            {
                if (object.Equals(selectedCase, value))
                {
                    return;
                }

                selectedCase = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A compact summary of the edited group's recipients: with more than two, it shows the
        /// first two names and a count entry, e.g. five recipients give name0, name1 and " +3  ";
        /// with two or fewer, it shows every name; with no group, it is empty.
        /// </summary>
        public ObservableCollection<string> SelectedGroupForEditList
        {
            get
            {
                var list = new ObservableCollection<string>();
                if (SelectedGroupForEdit != null && SelectedGroupForEdit.SelectedRecepients.Count > 2)
                {
                    list.Add(SelectedGroupForEdit.SelectedRecepients[0].Name);
                    list.Add(SelectedGroupForEdit.SelectedRecepients[1].Name);
                    list.Add(string.Format(" +{0}  ", SelectedGroupForEdit.SelectedRecepients.Count - 2));
                }
                else if (SelectedGroupForEdit != null)
                {
                    foreach (var recepient in SelectedGroupForEdit.SelectedRecepients)
                    {
                        list.Add(recepient.Name);
                    }
                }
                return list;
            }
            set
            {
                // The getter builds a new collection each time, so this reference comparison only
                // matches when the same instance is passed back. Any other assignment just raises
                // a change notification so bindings rebuild the summary; the value itself is not
                // stored.
                if (object.Equals(SelectedGroupForEditList, value))
                {
                    return;
                }
                OnPropertyChanged();
            }
        }

        public bool ShouldShowAddRecepeitButton
        {
            get
            {
                return SelectedGroupForEdit != null;
            }
        }

        string messageBody;

        public string MessageBody
        {
            get
            {
                return messageBody;
            }

            set
            {
                if (string.Equals(messageBody, value, StringComparison.Ordinal))
                {
                    return;
                }

                messageBody = value;
                OnPropertyChanged(nameof(Send));
                OnPropertyChanged();
            }
        }

        bool isEditMode;

        public bool IsEditMode
        {
            get
            {
                return isEditMode;
            }

            set
            {
                if (isEditMode == value)
                {
                    return;
                }

                isEditMode = value;
                OnPropertyChanged();
                // Entering or leaving edit mode recomputes whether the committed-group list is
                // visible, from how many groups are committed.
                ShouldShowGroupList = Groups.Count > 0;
            }
        }

        bool shouldShowGroupList;

        public bool ShouldShowGroupList
        {
            get
            {
                return shouldShowGroupList;
            }

            set
            {
                if (shouldShowGroupList == value)
                {
                    return;
                }
                shouldShowGroupList = value;
                OnPropertyChanged();
            }
        }

        string title;

        public override string Title
        {
            get
            {
                return title;
            }

            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                OnPropertyChanged();
            }
        }

        bool shouldShowAllGroups;

        public bool ShouldShowAllGroups
        {
            get
            {
                return shouldShowAllGroups;
            }

            set
            {
                if (shouldShowAllGroups == value)
                {
                    return;
                }

                shouldShowAllGroups = value;
                OnPropertyChanged(nameof(AllGroupsHeight));
                OnPropertyChanged(nameof(ToggleAllGroups));
                OnPropertyChanged();
            }
        }

        bool shouldShowRecepients;

        public bool ShouldShowRecepients
        {
            get
            {
                return shouldShowRecepients;
            }

            set
            {
                if (shouldShowRecepients == value)
                {
                    return;
                }

                shouldShowRecepients = value;

                OnPropertyChanged(nameof(ShouldShowAllOption));
                OnPropertyChanged();
            }
        }

        int groupsHeight;

        public int GroupsHeight
        {
            get
            {
                return groupsHeight;
            }

            set
            {
                if (groupsHeight == value)
                {
                    return;
                }

                groupsHeight = value;
                OnPropertyChanged();
            }
        }

        int recepientsHeight;

        public int RecepientsHeight
        {
            get
            {
                return recepientsHeight;
            }

            set
            {
                if (recepientsHeight == value)
                {
                    return;
                }

                recepientsHeight = value;
                OnPropertyChanged();
            }
        }

        int editorHeight;

        public int EditorHeight
        {
            get
            {
                return editorHeight;
            }

            set
            {
                if (editorHeight == value)
                {
                    return;
                }

                editorHeight = value;
                OnPropertyChanged();
            }
        }

        bool shouldShowAllOption;

        public bool ShouldShowAllOption
        {
            get
            {

                // The stored flag only counts when a group is selected and its recipient list is
                // open; the setter changes the flag alone.
                return SelectedGroup != null && ShouldShowRecepients && shouldShowAllOption;
            }

            set
            {
                if (shouldShowAllOption == value)
                {
                    return;
                }

                shouldShowAllOption = value;
                OnPropertyChanged();
            }
        }

        public GridLength AllGroupsHeight
        {
            get
            {
                // While all groups are shown, the row takes the remaining space (star sizing);
                // otherwise it shrinks to one absolute unit.
                return ShouldShowAllGroups ? new GridLength(1.0, GridUnitType.Star) : new GridLength(1.0, GridUnitType.Absolute);
            }
        }

        int allRecepientsHeight;

        public int AllRecepientsHeight
        {
            get
            {
                return allRecepientsHeight;
            }

            set
            {
                if (allRecepientsHeight == value)
                {
                    return;
                }

                allRecepientsHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Opens the picker on the full group list with no group chosen and the recipient list
        /// closed, ready for a new group.
        /// </summary>
        public void OnAddNewGroup()
        {
            listener.ResetSelectAllCheckbox();
            IsEditMode = true;
            SelectedGroup = null;
            ShouldShowRecepients = false;
            ShouldShowAllGroups = true;
        }
        bool isDirty;

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                if (isDirty == value)
                {
                    return;
                }

                isDirty = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Reopens the picker on the committed group being edited. The filter is cleared, and the
        /// recipient list is forced closed so that the toggle below flips it open, provided the
        /// group has recipients.
        /// </summary>
        public void OnAddRecepeint()
        {
            IsDirty = false;
            RecepientFilter = string.Empty;
            listener.ResetSelectAllCheckbox();
            ShouldShowRecepients = false;
            SelectedGroup = SelectedGroupForEdit;
            IsEditMode = true;
            ShouldShowAllGroups = false;
            OnToggleRecepientsList();
        }

        public ICommand ToggleAllGroups
        {
            get
            {
                // A new command on each read. It does nothing until a group is selected, and
                // showing all groups closes the recipient list so only one of the two is open.
                return new Command(() =>
                {
                    if (SelectedGroup == null)
                    {
                        return;
                    }
                    ShouldShowAllGroups = !ShouldShowAllGroups;
                    if (ShouldShowAllGroups)
                    {
                        ShouldShowRecepients = false;
                    }
                });
            }
        }

        /// <summary>
        /// Returns the new visibility of the recipient list, or false when there is no group or it
        /// has no recipients. Closing the list commits the group through SaveState, so collapsing
        /// the list acts as confirming the selection.
        /// </summary>
        public bool OnToggleRecepientsList()
        {
            if (SelectedGroup == null || SelectedGroup.Recepients.Count == 0)
            {
                return false;
            }
            ShouldShowRecepients = !ShouldShowRecepients;
            if (ShouldShowRecepients)
            {
                ShouldShowAllOption = true;
                return ShouldShowRecepients;
            }
            SaveState();
            return ShouldShowRecepients;
        }

        public ICommand Add
        {
            get
            {
                return saveNewCommand;
            }
        }

        public void SaveState()
        {
            // Runs on the UI thread because it changes bound collections and properties, and it
            // may be reached from the toggle, the Add command or elsewhere.
            Device.BeginInvokeOnMainThread(() => {
                if (SelectedGroup == null)
                {
                    listener.ShowToastMessage(AppResources.SELECT_A_GROUP_FIRST);
                    return;
                }
                // Both recipient updates run before the count is read, so SelectedRecepientsCount
                // reflects the latest checkbox state.
                SelectedGroup.ForceUpdateRecipients();
                SelectedGroup.UpdateRecepients();
                if (SelectedGroup.SelectedRecepientsCount == 0)
                {
                    listener.ShowToastMessage(AppResources.SELECT_ONCE_RECIPIENT_ATLEAST);
                    return;
                }
                // The committed group is disabled in the picker. AddNewGroup skips a group that is
                // already in Groups, so committing twice leaves a single entry.
                SelectedGroup.IsDisabled = true;
                AddNewGroup(SelectedGroup);
                IsEditMode = false;
                RecepientFilter = string.Empty;
                // Makes the just-committed group the one whose recipients are summarised, which
                // also recomputes the list heights.
                OnGroupSelection(SelectedGroup);
            });
        }
        Command saveNewCommand;
        public ICommand Send
        {
            get
            {
                return new Command(() =>
                {
                    if (isSendComplete)
                    {
                        return;
                    }
                    if (Groups.Count == 0)
                    {
                        listener.ShowToastMessage(AppResources.SELECT_A_GROUP_FIRST);
                        return;
                    }
                    // Only the first committed group's selected count is checked here. Groups
                    // emptied by deleting recipients are removed in OnRecepientDelete.
                    if (Groups[0].SelectedRecepientsCount == 0)
                    {
                        listener.ShowToastMessage(AppResources.SELECT_ONCE_RECIPIENT_ATLEAST);
                        return;
                    }
                    // Whitespace-only text counts as empty and is rejected.
                    if (String.IsNullOrWhiteSpace(MessageBody))
                    {
                        listener.ShowToastMessage(AppResources.NOTE_CANT_BE_EMPTY);
                        return;
                    }
                    sendObjectOnServer();
                });
            }
        }

        string recepientFilter;
        public string RecepientFilter
        {
            get
            {
                return recepientFilter;
            }
            set
            {
                if (String.Equals(recepientFilter, value, StringComparison.Ordinal))
                {
                    return;
                }

                recepientFilter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// selectedItem is dereferenced without a check, so it must not be null. Only one group
        /// carries IsSelectedForEdit at a time, because the previous one is cleared first.
        /// </summary>
        public void OnGroupSelection(Group selectedItem)
        {
            if (SelectedGroupForEdit != null)
            {
                SelectedGroupForEdit.IsSelectedForEdit = false;
            }
            SelectedGroupForEdit = selectedItem;
            SelectedGroupForEdit.IsSelectedForEdit = true;
            resetRecepientsHeight();
        }

        void resetRecepientsHeight()
        {
            // This assignment only raises the summary's change notification, so bindings rebuild
            // it from the current recipients.
            SelectedGroupForEditList = new ObservableCollection<string>();
            if (SelectedGroupForEdit == null || SelectedGroupForEdit.SelectedRecepientsCount == 0)
            {
                RecepientsHeight = ROW_HEIGHT;
                CollapsedRecepientHeight = ROW_HEIGHT;
            }
            else
            {
                // The expanded height has one row per selected recipient, e.g. 4 × 36 = 144. The
                // collapsed height uses the summary, which has at most three entries, so 5
                // recipients give 3 × 36 = 108. No group or no recipients gives one row, 36.
                RecepientsHeight = ROW_HEIGHT * SelectedGroupForEdit.SelectedRecepientsCount;
                CollapsedRecepientHeight = ROW_HEIGHT * SelectedGroupForEditList.Count;
            }
        }
        public int CollapsedRecepientHeight
        {
            get
            {
                return collapsedRecepientHeight;
            }

            set
            {
                if (collapsedRecepientHeight == value)
                {
                    return;
                }

                collapsedRecepientHeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Requires SelectedGroupForEdit to be set. Both selection flags are cleared so the
        /// recipient no longer counts, and removing the last recipient removes the whole group.
        /// </summary>
        public void OnRecepientDelete(Recepient selectedRecepient)
        {
            selectedRecepient.IsSelected = selectedRecepient.IsSoftSelected = false;
            this.SelectedGroupForEdit.UpdateRecepients();
            if (SelectedGroupForEdit.SelectedRecepientsCount == 0)
            {
                OnGroupDeletion(SelectedGroupForEdit);
            }
            resetRecepientsHeight();
        }

        public void OnGroupDeletion(Group selectedItem)
        {
            // The group is reset before removal, so nothing is left selected in it if it is chosen
            // again in the picker.
            selectedItem.reset();
            Groups.Remove(selectedItem);
            if (Groups.Count > 0)
            {
                // When groups remain, the first one becomes the edited group and the list height
                // is recomputed, e.g. two groups give 72.
                OnGroupSelection(Groups[0]);
                GroupsHeight = ROW_HEIGHT * Groups.Count;
            }
            else
            {
                // When no groups remain, every height collapses to a single row and the
                // committed-group list is hidden.
                CollapsedRecepientHeight = RecepientsHeight = GroupsHeight = ROW_HEIGHT;
                SelectedGroupForEdit = null;
                ShouldShowGroupList = false;
            }
        }
        /// <summary>
        /// async void, so exceptions are not observed by any caller. It is called from the
        /// constructor and again when the network resumes.
        /// </summary>
        async void GetDataFromService()
        {
            if (SelectedCase != null)
            {
                // A case id, when present, is placed under the "{caseId}" key used to build the
                // request URL.
                kvpForApiUrl["{caseId}"] = SelectedCase.Id;
            }
            var response = await _noteService.GetAllGroups(this, kvpForApiUrl);
            // On failure AllGroups keeps its previous contents, but IsBusy is still cleared below.
            if (response.IsSuccess)
            {
                AllGroups = response.Data.GroupList;
                SetPreSelectedGroups(preSelectedList);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Matches each pre-selected group to the loaded group with the same GroupId, skipping any
        /// that are not found. The first match takes the pre-selected recipients, is disabled,
        /// selected and committed. The last committed group becomes the edited one, and the
        /// committed-group list is shown.
        /// </summary>
        public void SetPreSelectedGroups(List<Group> selectedGroups)
        {
            if (selectedGroups == null || selectedGroups.Count == 0)
            {
                return;
            }

            foreach (var group in selectedGroups)
            {
                var groups = AllGroups.Where(g => g.GroupId == group.GroupId);
                if (groups == null || groups.Count() == 0)
                {
                    continue;
                }

                var selectedGroup = groups.ToArray()[0];
                selectedGroup.PreSelect(group.Recepients);
                selectedGroup.IsDisabled = true;
                SetSelectedGroup(selectedGroup);
                AddNewGroup(selectedGroup);
            }
            if (Groups.Count == 0)
            {
                return;
            }
            var lastGroup = Groups[Groups.Count - 1];
            OnGroupSelection(lastGroup);
            ShouldShowGroupList = true;
        }

        /// <summary>
        /// The list always keeps at least one row, e.g. 0 groups give 36 and 3 groups give 108.
        /// </summary>
        void resetGroupsHeight()
        {
            if (Groups.Count == 0)
            {
                GroupsHeight = ROW_HEIGHT;
                return;
            }
            GroupsHeight = ROW_HEIGHT * Groups.Count;
        }

        void AddNewGroup(Group group)
        {
            if (Groups.Contains(group) == false)
            {
                // The group gets this view model as its listener only when first added; the height
                // is recomputed either way.
                group.Listener = this;
                Groups.Add(group);
            }
            resetGroupsHeight();
        }

        /// <summary>
        /// Switching groups clears every recipient selection in the previously selected group
        /// before marking the new one, unless that group is already added.
        /// </summary>
        public void SetSelectedGroup(Group group)
        {
            if (SelectedGroup != null)
            {
                if (!Groups.Contains(SelectedGroup))
                {
                    SelectedGroup.SelectAllRecepient(false);
                }
                // The previous group loses its picker highlight whether or not it was committed;
                // only an uncommitted one loses its recipient choices.
                SelectedGroup.IsSelected = false;
            }
            SelectedGroup = group;
            // group is dereferenced, so it must not be null. Choosing a group closes the
            // all-groups view.
            SelectedGroup.IsSelected = true;
            ShouldShowAllGroups = false;
        }

        /// <summary>
        /// SelectedGroup is used without a check, so a group must be selected first.
        /// </summary>
        public void SelectAllRecepients(bool value)
        {
            SelectedGroup.SelectAllRecepient(value);
        }

        /// <summary>
        /// Cancels picker edits: rolls back the group's recipient changes, recounts them, clears
        /// its search filter so all recipients show again, and deselects it before leaving edit
        /// mode.
        /// </summary>
        public void Reset()
        {
            if (SelectedGroup != null)
            {
                SelectedGroup.RolebackRecepients();
                SelectedGroup.UpdateRecepients();
                SelectedGroup.GetSearchFilterRecepients(string.Empty);
                SelectedGroup.IsSelected = false;
            }
            IsEditMode = false;
        }

        /// <summary>
        /// The height of one list row; every group and recipient list height is a multiple of it.
        /// </summary>
        private static short ROW_HEIGHT = 36;

        /// <summary>
        /// Flattens the selected recipients of all committed groups into pairs of group id and user
        /// id and sends them with the message. The loader is hidden after both the success and the
        /// failure path.
        /// </summary>
        async void sendObjectOnServer()
        {
            App.CurrentApp.ShowLoader();
            var recipients = new List<NoteRecipient>();
            foreach (var group in Groups)
            {
                recipients.AddRange(group.SelectedRecepients.Select(x => new NoteRecipient { GroupId = x.RecepientGroupId, UserId = x.RecepientId }));
            }
            var payLoad = new ComposeNoteModel
            {
                Message = MessageBody,
                Recipients = recipients
            };

            if (SelectedCase != null)
            {
                kvpForApiUrl["{caseId}"] = SelectedCase.Id;
            }

            var response = await _noteService.SendNote(payLoad, this, kvpForApiUrl);

            if (response.IsSuccess)
            {
                // The listener is notified before the state is cleared.
                listener.OnComplete();
                ResetNotes();
            }
            else
            {
                ShowError(response.Error);
            }
            App.CurrentApp.HideLoader();
        }

        void ResetNotes()
        {
            // Set first, so a Send triggered during the reset still does nothing.
            // SelectedGroupForEdit is dereferenced without a check.
            isSendComplete = true;
            MessageBody = string.Empty;
            SelectedGroupForEdit.reset();
            Groups.Clear();
            resetRecepientsHeight();
        }

        /// <summary>
        /// Results are read from the awaited service responses, so these interface callbacks do
        /// nothing.
        /// </summary>
        public void Success(BaseEntity entity)
        {

        }

        public void Failure(Error error)
        {

        }

        /// <summary>
        /// Reloads the groups after reconnecting; the stored pre-selected list is applied again
        /// when the reload succeeds.
        /// </summary>
        protected override void OnNetworkConnectionResume()
        {
            base.OnNetworkConnectionResume();
            IsBusy = true;
            GetDataFromService();
        }

        /// <summary>
        /// Marks the search as dirty even without a group. The all option shows only when the
        /// filter matches at least one recipient, and the recipient list is opened either way.
        /// </summary>
        public void OnSearchResult(string text)
        {
            IsDirty = true;
            if (SelectedGroup == null)
            {
                return;
            }
            ShouldShowAllOption = SelectedGroup.GetSearchFilterRecepients(text) > 0;
            ShouldShowRecepients = true;
        }
        /// <summary>
        /// Kept so pre-selection can be applied once the asynchronous group fetch completes.
        /// </summary>
        List<Group> preSelectedList;
        int collapsedRecepientHeight;
    }
}
