/*
 * Runs the profiler app, which has two tabs: index 0 holds the relationship graph of person
 * bookmarks and index 1 holds the profile of one person. Persons are unlocked into the graph with
 * a bookmark and a "new" notification, and the notification is cleared once their profile is
 * opened. Profile updates add data to a person, and UpdateProfile then pushes every dirty data
 * category to ProfilePresenter and RelationshipPresenter. Dragging a data chunk records it in
 * _lastDrag and shows evaluation overlays. Dropping it starts TryInsertDataChunk, which uses
 * _isEvaluatingChunk to block further drops until its timed sequence of screens ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Orwell;
using Orwell.Applications.Presenter;
using Orwell.Applications.Model;
using Orwell.Applications.Controller;
using Orwell.Bookmarks;
using Orwell.Documents;
using Orwell.Emails;
using Orwell.Saving.SaveGameState;

namespace Orwell.Applications
{
    /// <summary>
    /// These attributes make Unity add the presenters when Profile is added. The
    /// RelationshipPresenter getter depends on that, because it fetches the presenter with
    /// GetComponent.
    /// </summary>
    [RequireComponent(typeof(WindowPresenter))]
    [RequireComponent(typeof(ProfilerProfilePresenter))]
    [RequireComponent(typeof(ProfilerRelationshipPresenter))]
    public class Profile : App, IDataChunkDragHandler
    {
        /// <summary>
        /// The person shown in the profile tab. It stays null until the first successful
        /// OpenProfile, and while it is null no chunk counts as relevant and
        /// DocumentOrPersonCurrentlyVisible returns false.
        /// </summary>
        Person _currentPerson;
        /// <summary>
        /// Persons unlocked but not yet opened. Removing the last one hides the relationship tab
        /// notification and the app icon notification.
        /// </summary>
        List<Person> _unviewedPersons;
        
        // notifications
        public GameObject _notificationRelationshipTab;
        /// <summary>
        /// Both notification objects are switched off in Awake, so they must be assigned before the
        /// component wakes.
        /// </summary>
        public GameObject _notificationProfileTab;

        public ProfilerProfilePresenter ProfilePresenter;
        ProfilerRelationshipPresenter _relationshipPresenter;
        /// <summary>
        /// Looked up with GetComponent on first access and then cached in _relationshipPresenter.
        /// </summary>
        public ProfilerRelationshipPresenter RelationshipPresenter
        {
            get
            {
                if(_relationshipPresenter == null)
                {
                    _relationshipPresenter = GetComponent<ProfilerRelationshipPresenter>();
                }
                return _relationshipPresenter;
            }
        }

        /// <summary>
        /// Static, so every Profile instance shares this count and it is not reset by ResetApp.
        /// UnlockPersonInstant raises it once per real unlock and reacts only when it reaches 2.
        /// </summary>
        static int _profilesCreated = 0;

        // drag chunk
        uint _dataChunkDropSlotHovered;

        /// <summary>
        /// The chunk currently being dragged. OnDataChunkDrop sets wasDroppedOntoDroppingArea, and
        /// OnEndDataChunkDrag reads that flag and then clears the chunk.
        /// </summary>
        DragChunkTool.DropInfo _lastDrag;
        /// <summary>
        /// True from DisableChunkInteractions until EnableChunkInteractions at the end of
        /// TryInsertDataChunk. While it is true, drops are ignored and no drop highlighting starts.
        /// </summary>
        bool _isEvaluatingChunk;
        /// <summary>
        /// Write-only from outside. When it is true, OnBeginDataChunkDrag shows no evaluation
        /// screens.
        /// </summary>
        bool _evaluationScreenIsActive;

        public bool EvaluationScreenIsActive
        {
            set { _evaluationScreenIsActive = value; }
        }

        /// <summary>
        /// Creates the unviewed list before any unlock can add to it, and hides both notifications
        /// so they appear only after an unlock.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            _unviewedPersons = new List<Person>();
            
            _notificationRelationshipTab.SetActive(false);
            _notificationProfileTab.SetActive(false);
        }

        /// <summary>
        /// Only closes the extra tabs. The displayed person and the unviewed list keep their
        /// values.
        /// </summary>
        public override void ResetApp()
        {
            CloseAllButFirstTab();
        }

        #region Bookmarks

        /// <summary>
        /// The persons are merged in an instance: all the data from origin person is copied over to the target person.
        /// If the currently opened person is the origin person, the target person's profile is opened instead.
        /// </summary>
        /// <param name="originPersonId">The id of the person that is being removed.</param>
        /// <param name="targetPersonId">The id of the person that stays.</param>
        public void MergePersons(string originPersonId, string targetPersonId) {
            // Both ids are expected to resolve, because neither looked-up person is checked for
            // null before it is used.
            Person originPerson = Cosmos.GetInstance().GetPerson(originPersonId);
            Person targetPerson = Cosmos.GetInstance().GetPerson(targetPersonId);
            
            // copy name
            List<Person.DataEntry> originData = targetPerson.GetData(Person.BaseData.Name);

            // The first Name entry read from targetPerson is added to originPerson before the
            // merge, as long as one exists.
            if (originData != null && originData.Count > 0)
            {
                originPerson.AddData( Person.BaseData.Name , originData[0]);
            }

            // The target absorbs the origin's data, and UpdateProfile then redraws whatever
            // categories that left dirty.
            targetPerson.MergePersons(originPerson);
            
            UpdateProfile( targetPerson );
            
            // If the merged-away person is on screen, the view switches to the remaining person.
            if (_currentPerson != null && _currentPerson.Id == originPersonId)
            {
                OpenProfile( targetPerson );
            }
            
            // The origin's graph nodes are removed only after its data has moved to the target.
            RemoveRelationshipGraphNodes(originPersonId);
        }

        /// <summary>
        /// Timed version of the merge. It waits 0.5 s, opens the bookmarks tab and waits 0.7 s. It
        /// then removes the origin's nodes, waits 0.5 s and merges, so the merge lands about 1.7 s
        /// after the start.
        /// </summary>
        private IEnumerator MergePersonsRoutine( string originPersonId, string targetPersonId )
        {
            Person originPerson = Cosmos.GetInstance().GetPerson(originPersonId);
            Person targetPerson = Cosmos.GetInstance().GetPerson(targetPersonId);
            
            yield return new WaitForSeconds(0.5f);
            OpenTab(Tab.Bookmarks);
            
            CenterPersonDelayed(0.2f, originPerson);

            yield return new WaitForSeconds(0.7f);
            
            // animate
            RemoveRelationshipGraphNodes(originPersonId);
            CenterPersonDelayed(0.2f, targetPerson);

            yield return new WaitForSeconds(0.5f);
            
            targetPerson.MergePersons(originPerson);
            
            UpdateProfile(targetPerson);
            if (_currentPerson != null && _currentPerson.Id == originPersonId)
            {
                OpenProfile(targetPerson);
            }
        }

        /// <summary>
        /// Removes the nodes of a person from the relationship graph.
        /// </summary>
        /// <param name="personId">The id of the person whose nodes are removed.</param>
        private void RemoveRelationshipGraphNodes(string personId)
        {
            // Removes the person's nodes from the graph.
            RelationshipPresenter.RemoveGraphNodes(personId);
        }

        /// <summary>
        /// Unlocks the person.
        /// </summary>
        /// <param name="personId">The id of the person to unlock.</param>
        public void UnlockPerson( string personId ){
            // Runs the unlock as a coroutine so the caller is not held up by the optional
            // half-second wait.
            StartCoroutine( UnlockPersonDelayed( personId ) );
        }

        // coroutine wrapper
        public IEnumerator UnlockPersonDelayed( string personId ){

            // An unknown id is logged and the coroutine ends without unlocking anyone.
            Person person = Cosmos.GetInstance().GetPerson(personId);
            if (person == null) {
                Debug.LogError("UnlockPersonDelayed: no such person named '" + personId + "'");
                yield break;
            }

            // The wait happens only during live play. When loading a save or in fast-forward mode
            // there is no yield, so the unlock finishes inside the StartCoroutine call itself.
            if( !Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame
                    && !FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode){
                yield return new WaitForSeconds(0.5f);
            }

            UnlockPersonInstant( person );
        }

        /// <summary>
        /// Safe to call repeatedly, because an already unlocked person returns early and so never
        /// gets a second bookmark or a second count.
        /// </summary>
        public void UnlockPersonInstant( Person person ){
            
            if ( person.IsUnlocked== true ) {
                Debug.Log("Skipping unlocking already unlocked person '" + person.Id + "'.");
                return;
            }

            // The flag is set first, so a repeated call during the steps below takes the early
            // return.
            person.IsUnlocked= true;
            
            // insert bookmark permanently
            RelationshipPresenter.CreatePersonBookmark( person );
            
            // unviewed person notification
            _unviewedPersons.Add( person );
            // Animates tab 0, the relationship graph, where the new bookmark appears.
            PlayNewEventInTabAndIconAnimation(0);
            RelationshipPresenter.PlayNewPersonAnimation( person );
            
            // If the app icon itself is still locked, the notification is remembered through
            // _hasNotificationBeforeUnlocking instead of being shown.
            if( HasIconPresenter() ){
                if(IsUnlocked) _appIconPresenter.ShowNotificationIcon();
                else _hasNotificationBeforeUnlocking= true;
            }

            // In fast-forward mode the person is treated as viewed at once. This undoes the list
            // entry and animation just added and hides the notifications if the list is now empty.
            if( FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode){
                RemovePersonFromUnviewedList( person);
                RelationshipPresenter.StopNewPersonAnimation( person );
                person.WasViewedInProfiler = true;
            }
            
            AudioPlayer.PlaySoundForEvent(AudioEvent.ProfilerTargetNew, false, 1);

            // Example: the first unlock leaves the count at 1 and does nothing here. The second
            // makes it 2 and centers that person after 4 s, unless a save is being loaded. Later
            // unlocks never match again.
            _profilesCreated++;
            if(_profilesCreated == 2 && !Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame){
                StartCoroutine(CenterPersonDelayed(4f, person));
            }
        }
        #endregion

        /// <summary>
        /// Waits for the given delay, switches to the graph tab, then waits 0.3 s so the tab can
        /// show before the person is centered over 1 s.
        /// </summary>
        private IEnumerator CenterPersonDelayed(float delay, Person person){
            yield return new WaitForSeconds(delay);
            OpenRelationshipGraph();
            yield return new WaitForSeconds(0.3f);
            RelationshipPresenter.CenterPerson( person, true, 1f );
        }

        #region Profile

        /// <summary>
        /// Opens the profile of a person in the personal data tab with the corresponding data in each category. Basic version for saving/loading.
        /// </summary>
        /// <param name="person">The id of the person the profile will be disaplyed for.</param>
        public void OpenProfile( string person )
        {   OpenProfile( Cosmos.GetInstance().GetPerson(person) );  }

        /// <summary>
        /// Opens the profile of a person in the personal data tab with the corresponding data in each category.
        /// </summary>
        /// <param name="person">The person the profile will be disaplyed for.</param>
        public void OpenProfile( Person person )
        {
            // A null person, such as an unknown id from the string overload, is ignored before any
            // window or tab changes.
            if( person == null )
                return;

            // set correct state
            if (!_currentlyOpened)
            {
                // infowindow needs to be opened
                ApplicationManager.GetInstance().OpenApplication(AppType.Profile);
            }

            // Assumes the app presenter is a SwipeTabbedPresenter, since the result is used below
            // without a null check.
            SwipeTabbedPresenter presenter = _appPresenter as SwipeTabbedPresenter;
            
            // player missions
            var playerGO = GameObject.FindGameObjectsWithTag ("Player");
            // Every object tagged Player loses its Outline component and is untagged, each time
            // this method gets past the null check.
            foreach(var g in playerGO){
                Debug.LogError("destroying obj with player tag");
                Destroy (g.GetComponent<Outline>());
                g.tag = "Untagged";
            }
            
            // GetComponentInChildren returns the _tabs transform itself, and enumerating a
            // Transform visits its direct children. So every direct child of _tabs is activated,
            // including inactive ones.
            foreach (Transform tab in presenter._tabs.GetComponentInChildren<Transform>(true)) {
                tab.gameObject.SetActive(true);
            }
            // Shows tab 1, the profile tab.
            presenter.ShowTabContent(1, true, false );
            
            // The person is removed from the unviewed list before the early return below, so
            // reopening the same person still clears a pending notification.
            RemovePersonFromUnviewedList( person );

            // Reopening the displayed person skips the redraw. The animation stop and the viewed
            // flag were already applied when that person was first opened.
            if (person == _currentPerson)
            {
                Debug.Log("OpenPerson: this person is already displayed.");
                return;
            }
            
            // The profile tab button is revealed only when the first person ever is opened.
            if (_currentPerson == null)
            {
                presenter.ShowTabButton(1);
            }

            _currentPerson = person;

            // Each category is read once. A null or empty list turns into an empty text and an
            // update id of 0.
            List<Person.DataEntry> nameList = person.GetData(Person.BaseData.Name);
            List<Person.DataEntry> portraitPath = person.GetData(Person.BaseData.Portrait);
            List<Person.DataEntry> dateOfBirthString = person.GetData(Person.BaseData.DateOfBirth);
            List<Person.DataEntry> residenceString = person.GetData(Person.BaseData.Residence);
            List<Person.DataEntry> occupationString = person.GetData(Person.BaseData.Occupation);
            List<Person.DataEntry> relationShipString = person.GetData(Person.BaseData.Relationship);

            bool exists_name = (nameList != null && nameList.Count>0);
            bool exists_portrait = (portraitPath != null && portraitPath.Count>0);
            bool exists_birth = (dateOfBirthString != null && dateOfBirthString.Count>0);
            bool exists_residence= (residenceString != null && residenceString.Count>0);
            bool exists_occupation= (occupationString != null && occupationString.Count>0);
            bool exists_relationship= (relationShipString != null && relationShipString.Count>0);

            // Only the first entry of each category is passed to the presenter.
            ProfilePresenter.ShowProfile(
                person.Id,
                person.GetKnownName(),
                exists_name ? nameList[0].updateStateId : 0L,
                person.FileNumber,
                exists_portrait ? portraitPath[0].Text : string.Empty,
                exists_portrait ? portraitPath[0].updateStateId : 0L,
                person.DefaultPortraitPath,
                exists_birth ? dateOfBirthString[0].Text :string.Empty,
                exists_birth ? dateOfBirthString[0].updateStateId : 0L,
                exists_residence ? residenceString[0].Text :string.Empty,
                exists_residence ? residenceString[0].updateStateId : 0L,
                exists_occupation ? occupationString[0].Text :string.Empty,
                exists_occupation ? occupationString[0].updateStateId : 0L,
                exists_relationship ? relationShipString[0].Text :string.Empty,
                exists_relationship ? relationShipString[0].updateStateId : 0L,
                person.IsTarget
            );

            // set arrow state
            if(portraitPath != null){
                // The arrow is enabled only when at least one portrait entry exists. The portrait
                // button stays enabled for an empty list and is disabled only when no list exists.
                ProfilePresenter._arrowButton.GetComponent<Button>().interactable = portraitPath.Count > 0;
                ProfilePresenter._portrait.GetComponent<Button>().enabled = true;
            }
            else{
                ProfilePresenter._arrowButton.GetComponent<Button>().interactable = false;
                ProfilePresenter._portrait.GetComponent<Button>().enabled = false;
            }

            // animations
            RelationshipPresenter.StopNewPersonAnimation( person );
            // The person is marked as viewed before Tick, so the flow controller sees the viewed
            // state on that tick.
            person.WasViewedInProfiler = true;
            FlowFSMController.GetInstance().	Tick();
        }
        
        /// <summary>
        /// Notifications are hidden only when the last unviewed person is removed. With two
        /// unviewed persons, opening one leaves both notifications on.
        /// </summary>
        private void RemovePersonFromUnviewedList(Person person)
        {
            if(_unviewedPersons != null && _unviewedPersons.Contains(person))
            {
                _unviewedPersons.Remove(person);
                if (_unviewedPersons.Count == 0)
                {
                    _notificationRelationshipTab.SetActive(false);
                    if( HasIconPresenter() ){
                        _appIconPresenter.HideNotificationIcon();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the data of a person by refreshing the corresponding labels or adding new labels.
        /// </summary>
        /// <param name="person">The person to update</param>
        public void UpdateProfile( Person person )
        {
            // A null person is ignored.
            if (person == null)
                return;

            // data update
            for (int i = 0; i < Enum.GetNames(typeof(Person.BaseData)).Length; i++)
            {
                // CategoryIsDirty is indexed by the enum's numeric value, up to the number of
                // BaseData names. This relies on the values running from 0 upward without gaps.
                if (person.CategoryIsDirty[i])
                {
                    Person.BaseData category = (Person.BaseData)i;
                    List<Person.DataEntry> data = person.GetData(category);
                    // Inline search is updated only for the person currently on screen.
                    bool updateInlineSearch = _currentPerson==null ? false : person.Id==_currentPerson.Id;
                    ProfilePresenter.UpdateDataFields(
                        person.Id,
                        category,
                        data,
                        person.DefaultPortraitPath,
                        updateInlineSearch
                    );
                    // The dirty flag is cleared right after presenting, so each change is drawn
                    // once until the category is flagged again.
                    person.CategoryIsDirty[i] = false;
                    
                    if (category == Person.BaseData.Portrait)
                    {
                        // PortraitManager is optional. When it exists, every portrait of this
                        // person is refreshed.
                        if(PortraitManager.GetInstance() != null){
                            PortraitManager.GetInstance().UpdateAllPortraits(person.Id);
                        }
                        
                        ProfilePresenter.CloseProfileImageSelectionWindow();
                        
                        // set arrow state
                        ProfilePresenter._arrowButton.GetComponent<Button>().interactable = data.Count > 0;
                        // Here the list returned for a dirty Portrait category is used without a
                        // null check, so such a list is expected to exist.
                        ProfilePresenter._portrait.GetComponent<Button>().enabled = true;

                        // update portrait in bookmark
                        if (data.Count > 0)
                        {
                            // The bookmark shows the first portrait entry, and the
                            // relationship-bookmark default portrait is also passed.
                            RelationshipPresenter.UpdateBookmarkImage(person.Id, data[0].Text, person.DefaultPortraitRelationshipBookmark);
                        }
                    }
                    
                    // update name in bookmark
                    if (category == Person.BaseData.Name)
                    {
                        // Keeps the bookmark label in sync with the name data.
                        RelationshipPresenter.UpdateBookmarkName(person);
                    }

                    if(category == Person.BaseData.Contacts || category == Person.BaseData.Relationship){
                        // Both Contacts and Relationship entries become graph edges from this
                        // person.
                        RelationshipPresenter.CreateGraphEdges(person.Id, data);
                    }
                    
                }        
            }
        }
        #endregion


        #region ProfileUpdate
        public void ApplyProfileUpdate(UpdateProfileState state )
        {
            //You apply partial updates (in case of SocialMedia posts and the like from chunks).
            //If you unlock the person who sent the full update first, it will unlock the person.
            //Then you open the profile profiler and midway into applying the partial update, he will open the profile as well
            //and overwrite the messages that are still applied partially.
            //Or rather the drawing order is off causing a wrong overlay.
            ApplyProfileUpdateInstant(state);
        }
        
        /// <summary>
        /// Uses the same gating as UnlockPersonDelayed. The half-second wait happens only during
        /// live play, not when loading a save or in fast-forward mode.
        /// </summary>
        private IEnumerator ApplyProfileUpdateDelayed(UpdateProfileState state){

            if( !Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame
                && !FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode){
                yield return new WaitForSeconds(0.5f);
            }

            ApplyProfileUpdateInstant(state);
        }
        
        private void ApplyProfileUpdateInstant(UpdateProfileState state )
        {
                // A state already superseded by more precise data is skipped entirely, so it
                // neither unlocks nor adds data.
                if( state.MorePreciseDataSubmitted ){
                    return;
                }

                Person person = Cosmos.GetInstance().GetPerson(state.PersonId);
                if(person == null){
                    Debug.LogError("ApplyProfileUpdateInstant: no such person within cosmos: "+state.PersonId);
                    return;
                }
                
                // An update for a locked person unlocks it first, which also creates its bookmark
                // and notification.
                if(!person.IsUnlocked){
                    // locked persons get unlocked by an update
                    UnlockPersonInstant( person );   
                }
                
                // Each state this update supersedes has its data removed from the person and is
                // flagged as superseded. Once every update of that state's parent chunk is
                // superseded, Cosmos marks the chunk.
                foreach(UpdateProfileState removed_state in state.RemovesProfileUpdates ){
                    person.RemoveData( removed_state.Field, removed_state._objectId );
                    removed_state.MorePreciseDataSubmitted = true;

                    if( removed_state.ParentChunkState.AllUpdatesObsoleteDueToMorePreciseData() ){
                        Cosmos.GetInstance().MarkChunksHaveMorePreciseData( removed_state.ParentChunkState );
                    }
                }
                
                // The new data is added after the removals, and UpdateProfile then presents
                // whichever categories are flagged dirty.
                person.AddData( state.Field, state.Data);

                UpdateProfile( person );
        }
        #endregion
        #region DataChunkAddition

        /// <summary>
        /// The guards return silently when no target person is open or the chunk has no update for
        /// that person. In those cases interactions are never disabled, so no cleanup is needed.
        /// </summary>
        private IEnumerator TryInsertDataChunk (DataChunk chunk)
        {   /* Additional targets are highlighted.
             * For accepting a data chunk the slot has to be highlighted/hovered
             * Evaluation only after accepting the data chunk  */

            if (_currentPerson == null || _currentPerson.IsTarget == false) yield break;
            // The chunk must carry at least one update for the displayed person.
            if (!ChunkUpdatesCurrentlyOpenedProfile(chunk)) yield break;

            // From here on, drops are ignored until EnableChunkInteractions near the end.
            DisableChunkInteractions();

            // NOW ENABLE USING THE CHUNK
            Cosmos.GetInstance().MarkChunksInserted(chunk, chunk.Id, false);

            // NOW DEACTIVATE REPLACED CHUNKS
            Cosmos.GetInstance().SetReplacedChunksInactive(chunk);
            // Replaced chunks are deactivated before conflicting chunks are marked as inserted.
            Cosmos.GetInstance().MarkConflictingChunksInserted(chunk);
            
            // stage count of following bookmarks
            int followingBookmarkCount= 0;
            int bookmarksUnlockedImmediately= 0;
            // Both counts are gathered before the screens change and are shown later on the search
            // result screen.
            chunk.GetNumberOfUnlockingBookmarks(ref followingBookmarkCount, ref bookmarksUnlockedImmediately);

            // START EVALUATION WITH INSERTION
            // insertion screen
            ApplicationManager.DataChunkEvaluationTool.ShowUploadDataChunkScreen(false);
            // Hides the upload and conflict screens that OnBeginDataChunkDrag may have shown.
            ApplicationManager.DataChunkEvaluationTool.ShowConflictingDataChunkScreen(false);


            // evaluate inserting data chunk - shows analysis screen
            float delay = ApplicationManager.DataChunkEvaluationTool.ShowInformationEvaluationScreen();
            // Waits for the duration the analysis screen reports plus 0.15 s. For example, a
            // returned 2 s gives a 2.15 s wait.
            yield return new WaitForSeconds(delay + 0.15f);

            // The submitted flag is set before Tick and HandleEvent, so both see the chunk as
            // submitted.
            chunk.WasSubmitted = true;
            FlowFSMController.GetInstance().Tick();
	        FlowEventManager.GetInstance().HandleEvent( true);

            ProfilePresenter.CloseProfileImageSelectionWindow();
            yield return new WaitForSeconds(0.2f);
            
            // Of the chunk's updates for this person, the first whose category can hold several
            // entries has its category shown, and the loop then stops.
            List<UpdateProfileState> updates= chunk.ChunkState.GetProfileUpdatesForPerson( _currentPerson.Id );
            if( updates != null){
                foreach( UpdateProfileState state in updates){
                    Person.BaseData field= state.Field;
                    if(ProfilePresenter.CategoryCanHaveSeveralEntries(field)){
                        ProfilePresenter.ShowDataCategory(((int) field));
                        break;
                    }
                }
            }

            // Waits for as long as the search result screen reports.
            delay = ApplicationManager.DataChunkEvaluationTool.ShowSearchResultScreen(followingBookmarkCount, bookmarksUnlockedImmediately );
            yield return new WaitForSeconds(delay);

            // Clears both grey overlays and the drop area overlay before interactions are enabled
            // again.
            ProfilePresenter.GreyEverythingOutButProfiler(false);
            ProfilePresenter.GreyEverythingOut(false);

            ApplicationManager.DataChunkEvaluationTool.HideDropAreaOverlay();

            EnableChunkInteractions();
            
            yield break;
        }
        #endregion

        #region TargetPerson
        /// <summary>
        /// Handle of the running target animation. It is non-null only while
        /// SetTargetPersonAnimated runs.
        /// </summary>
        Coroutine _targetPersonAnimation;
        /// <summary>
        /// Restores the raycast target that the animation turned off. If the animation is stopped
        /// within about 1.75 s of starting, IsTarget is never set.
        /// </summary>
        public void StopTargetPersonAnimation()
        {
            if (_targetPersonAnimation != null)
            {
                StopCoroutine( _targetPersonAnimation );
                RelationshipPresenter.GetProfilerScrollRect().GetComponent<Image>().raycastTarget = true;
                _targetPersonAnimation = null;
            }
        }

        /// <summary>
        /// During save loading or fast-forward mode, the target is set immediately without
        /// animation.
        /// </summary>
        public void SetTargetPerson(Person person)
        {
            bool skipAnimation = false;

            if(skipAnimation
                    || Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame
                    || FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode){
                
                person.IsTarget = true;

                RelationshipPresenter.SetAsTargetPerson(person);
                return;
            }
            
            // animations use a coroutine
            _targetPersonAnimation = StartCoroutine( SetTargetPersonAnimated( person ) );
        }

        /// <summary>
        /// Timeline: wait 0.5 s and open the graph, wait 0.3 s and center over 1 s, wait 0.75 s and
        /// shrink the node to 0.8. After 0.2 s the person becomes the target and the node grows
        /// back. After 0.3 s more, input returns, about 2.05 s in all.
        /// </summary>
        private IEnumerator SetTargetPersonAnimated(Person person)
        {
            Image scrollRectImage = RelationshipPresenter.GetProfilerScrollRect().GetComponent<Image>();
            // Turns off pointer hits on the scroll rect so the graph cannot be dragged while it
            // animates.
            scrollRectImage.raycastTarget = false;

            yield return new WaitForSeconds(0.5f);

            OpenRelationshipGraph();

            yield return new WaitForSeconds(0.3f);
            
            RelationshipPresenter.CenterPerson( person, true, 1f );

            yield return new WaitForSeconds(0.75f);
            RelationshipPresenter.ScaleLerpPersonsNode(person, Vector3.one, new Vector3(0.8f, 0.8f, 0.8f), 0.2f);
            
            yield return new WaitForSeconds(0.2f);
            person.IsTarget = true;
            
            RelationshipPresenter.SetAsTargetPerson(person);
            RelationshipPresenter.ScaleLerpPersonsNode(person, new Vector3(0.8f, 0.8f, 0.8f), Vector3.one, 0.2f);
            
            yield return new WaitForSeconds(0.3f);
            scrollRectImage.raycastTarget = true;
            _targetPersonAnimation = null;

            yield break;
        }
        #endregion

        #region TabHandlingCalls

        /// <summary>
        /// Tab index 0 is the relationship graph.
        /// </summary>
        private void OpenRelationshipGraph()
        {
            SwipeTabbedPresenter presenter = _appPresenter as SwipeTabbedPresenter;
            presenter.ShowTabContent(0, true, false );
        }
        #endregion

        #region DataChunkAvailabilityLifecycle

        /// <summary>
        /// Any nonzero task id means a drop slot is hovered.
        /// </summary>
        bool IsDataChunkDropSlotHovered()
        {
            return _dataChunkDropSlotHovered != 0;
        }

        /// <summary>
        /// Greys out the profile area and sets the flag that blocks drops.
        /// </summary>
        void DisableChunkInteractions()
        {
            GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.Profile, true, true);
            _isEvaluatingChunk = true;
        }


        void EnableChunkInteractions()
        {
            GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.Profile, false, true);
            _isEvaluatingChunk = false;
        }
        #endregion

        #region IDataChunkDragHandler impl

        /// <summary>
        /// Every drag may begin; relevance is checked later.
        /// </summary>
        public bool CanBeginDrag()
        {
            return true;
        }

        /// <summary>
        /// Drops during an evaluation are ignored. Otherwise the drop is recorded for
        /// OnEndDataChunkDrag and insertion starts, though insertion may exit without any effect.
        /// </summary>
        public void OnDataChunkDrop(DataChunk datachunk)
        {
            if (_isEvaluatingChunk) return;

            _lastDrag.wasDroppedOntoDroppingArea = true;
            StartCoroutine(TryInsertDataChunk(datachunk));
        }

        public void OnBeginDataChunkDrag(DataChunk datachunk)
        {
            // Each new drag replaces the previous drag info, with the drop flag reset.
            _lastDrag = new DragChunkTool.DropInfo() {chunk = datachunk,wasDroppedOntoDroppingArea = false};

            // magically open tab if chunk for this has been dragged
            SwipeTabbedPresenter presenter = _appPresenter as SwipeTabbedPresenter;
            // A relevant chunk switches to the profile tab even when the window is closed, because
            // this happens before the _currentlyOpened check.
            if ( ChunkUpdatesCurrentlyOpenedProfile( datachunk) && presenter._currentTabIndex != 1){
                presenter.ShowTabContent(1, true, false );
            }            
            
            // only animate highlighting of eligible data chunk drop slots if app window is open
            if (_currentlyOpened == false) return;

            if (_isEvaluatingChunk)
            {
                return;
            }
            if (_evaluationScreenIsActive)
            {
                return;
            }

            //grey out everything and show overlay that is part of the datachunk that is being moved
            if(!ChunkUpdatesCurrentlyOpenedProfile(datachunk)){
                // The screen is chosen in this order: the chunk is for another profile, or it has
                // conflicts with no counterpart found yet, or else it can be uploaded.
                ApplicationManager.DataChunkEvaluationTool.ShowWrongProfileChunkScreen(true);
            }else if ( datachunk.HasConflictingDataChunks() && !datachunk.HasConflictingCounterpieceFound())
            {
                ApplicationManager.DataChunkEvaluationTool.ShowConflictingDataChunkScreen(true);
            }
            else
            {
                ApplicationManager.DataChunkEvaluationTool.ShowUploadDataChunkScreen(true);
            }
            // The grey overlay and the drop highlight are shown with every one of the three
            // screens.
            ApplicationManager.DataChunkEvaluationTool.ShowGreyAllOutOverlay(true);

            HighlightDropArea(true);
        }
        
        /// <summary>
        /// Computes whether the dragged chunk fits the open target profile and whether tab 1 is
        /// open, then greys out everything but the profiler according to b.
        /// </summary>
        void HighlightDropArea( bool b )
        {
            // early exit: no chunk at hand
            bool hasChunkForThisCurrentProfile = _lastDrag.IsDraggingChunk && ChunkUpdatesCurrentlyOpenedProfile(_lastDrag.chunk);
            
            // profiler needs to have profile opened
            bool profilerPresentsCurrentProfile =  (_appPresenter as TabbedWindowPresenter).IsOpened(1);
            
            // highlight all profile elements
            if(_currentPerson != null && _currentPerson.IsTarget == true && hasChunkForThisCurrentProfile && profilerPresentsCurrentProfile){
                ProfilePresenter.GreyEverythingOutButProfiler( b );
            }else{
                ProfilePresenter.GreyEverythingOutButProfiler( b );
            }
        }

        /// <summary>
        /// Goes through updates of chunk to look if ANY update refers to the currently opened profile.
        /// </summary>
        bool ChunkUpdatesCurrentlyOpenedProfile(DataChunk chunk ){

            // A chunk is relevant only when a person is displayed, that person has an id, the
            // person is a target, and the chunk has updates for them.
            if(_currentPerson == null){
                return false;
            }
            
            if(_currentPerson.Id == null){
                return false;
            }

            if(_currentPerson.IsTarget == false){
                return false;
            }
            
            List<UpdateProfileState> updates= chunk.ChunkState.GetProfileUpdatesForPerson(_currentPerson.Id);
            return updates != null && updates.Count>0;
        }
        
        /// <summary>
        /// The grey-out is cleared before the guard, so it is undone even when no drag is being
        /// tracked.
        /// </summary>
        public void OnEndDataChunkDrag(bool dragWasAborted)
        {
            ProfilePresenter.GreyEverythingOutButProfiler( false );

            if (!_lastDrag.IsDraggingChunk) return;
            
            HighlightDropArea(false);

            // was there a chunk going to this profile at all?
            // used to weed out "destroy" sound
            bool hasChunkForThisCurrentProfile = ChunkUpdatesCurrentlyOpenedProfile(_lastDrag.chunk);
            // Relevance is computed before the chunk is cleared, because the check needs it.
            _lastDrag.chunk = null;

            // An aborted drag only hides the overlay and plays no sound.
            if (dragWasAborted)
            {
                ApplicationManager.DataChunkEvaluationTool.HideDropAreaOverlay();
                return;
            }
            
            // A relevant chunk that was dropped plays the apply sound and leaves the overlay for
            // TryInsertDataChunk to hide. Any other chunk plays the vanish sound and hides the
            // overlay now.
            if(hasChunkForThisCurrentProfile && _lastDrag.wasDroppedOntoDroppingArea){
                AudioPlayer.PlaySoundForEvent(AudioEvent.SystemDatachunkApply, false, 1);
            }else{
                AudioPlayer.PlaySoundForEvent(AudioEvent.SystemDatachunkVanish, false, 1);
                ApplicationManager.DataChunkEvaluationTool.HideDropAreaOverlay();
            }
        }

        public void OnBeginDataChunkDropSlotHover(uint taskId) {
            // The hovered id is stored whether or not a chunk is being dragged. The hover
            // animation plays only while dragging with the profile tab open.
            _dataChunkDropSlotHovered = taskId;
            
            if (_lastDrag.IsDraggingChunk && (_appPresenter as TabbedWindowPresenter).IsOpened(1))
            {
                ProfilePresenter.PlayDropSlotHoveredAnimation(taskId);
            }
        }
        
        public void OnEndDataChunkDropSlotHover(uint taskId)
        {
            // Resets to 0, the value meaning no slot is hovered.
            _dataChunkDropSlotHovered = 0;
            
            if (_lastDrag.IsDraggingChunk && (_appPresenter as TabbedWindowPresenter).IsOpened(1))
            {
                ProfilePresenter.StopDropSlotHoveredAnimation(taskId);
            }
        }

        #endregion

        protected override void SetWindowTarget()
        {
            // The profiler opens in the left window.
            Window = WindowTarget.Left;
        }

        protected override void SetAppType()
        {
            Type = AppType.Profile;
        }
        
        /// <summary>
        /// A person counts as visible only while the profile tab, index 1, shows that same person.
        /// The document argument is not used.
        /// </summary>
        override public bool DocumentOrPersonCurrentlyVisible( Document document, Person person ){
            if( person == null){
                return false;
            }

            SwipeTabbedPresenter presenter = _appPresenter as SwipeTabbedPresenter;

            // profile needs to be open, not the relationship tab
            return _currentPerson != null && _currentPerson.Id == person.Id && presenter._currentTabIndex == 1;
        }

        public override void Open(){
            base.Open();

        }

        /// <summary>
        /// The server connection state has no effect on this app.
        /// </summary>
        public override void SetOrwellServerConnection(bool isOnline){
            // noop
        }
    }
}
