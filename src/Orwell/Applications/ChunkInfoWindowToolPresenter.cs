/*
 * Builds and places the popup that explains a clicked data chunk, and works out the hover outline
 * that joins that popup to the chunk. CreateWindow drives the whole flow: it picks one colour
 * scheme from the chunk's state and uses it for every row. It then adds a column per person in
 * display order, with names overridden by any name updates in the same chunk, and adds a conflict
 * footer per reachable conflicting chunk. Last, it hands the layout, the matching link strings,
 * the link targets and the hover outline to the ToolTip singleton, which hosts the popup. Only one
 * popup exists at a time, tracked in _currentWindowUI.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Orwell.Applications
{
    public class ChunkInfoWindowToolPresenter : MonoBehaviour
    {
        /// <summary>
        /// Prefab instantiated for each new popup; CreateWindow expects a ChunkWindow somewhere in
        /// its children, active or not.
        /// </summary>
        public GameObject _windowPrefab;

        /// <summary>
        /// The popup currently shown, or null before the first CreateWindow; a new window destroys
        /// this one before replacing it.
        /// </summary>
        private GameObject _currentWindowUI;

        /// <summary>
        /// Checks run in priority order, so the first match wins. Expired beats everything. A
        /// submitted or inserted chunk is DataSubmitted unless more precise data exists, in which
        /// case it is DataInvalid. Otherwise, an inactive chunk or one with more precise data is
        /// DataInvalid, an ignored one is DataDisabled, and any conflict gives ConflictingUpdate.
        /// For example, an ignored chunk with conflicts is DataDisabled, because the ignore check
        /// comes first.
        /// </summary>
        private ChunkWindow.ColorScheme GetColorScheme(DataChunk chunk)
        {
            if (chunk.HasExpired) return ChunkWindow.ColorScheme.DataExpired;

            if (chunk.WasSubmitted || chunk.WasInsertedIntoProfile)
            {
                if (!chunk.AlreadyHasMorePreciseData)
                    return ChunkWindow.ColorScheme.DataSubmitted;
                return ChunkWindow.ColorScheme.DataInvalid;
            }

            if (chunk.InactiveDueToInsertingOtherConflictingChunk || chunk.AlreadyHasMorePreciseData)
                return ChunkWindow.ColorScheme.DataInvalid;
            if (chunk.IsIgnored) return ChunkWindow.ColorScheme.DataDisabled;

            if (chunk.HasConflictingDataChunks()) return ChunkWindow.ColorScheme.ConflictingUpdate;
            return ChunkWindow.ColorScheme.ProfileUpdate;
        }

        public void DestroyWindow()
        {
            Destroy(_currentWindowUI);
        }

        /// <summary>
        /// Gets all updates where a persons name is being changed. We need those updates to show the new name in the chunk window and in all other updates
        /// </summary>
        private Dictionary<string, string> GetNewPersonNameUpdates(DataChunk chunkStateClicked)
        {
            // Maps a person id to the name this chunk gives that person; CreateWindow looks names
            // up here before asking NameResolver.
            Dictionary<string, string> newPersonNames = new Dictionary<string, string>();

            // Each key is enumerated once, so Add below cannot meet the same id twice within this
            // loop.
            foreach (string personId in chunkStateClicked.ChunkState.ProfileUpdateStates.Keys)
            {
                Person person = Cosmos.GetInstance().GetPerson(personId);

                // A name update only counts for persons still locked or with no name data; a
                // person who already has a name keeps it in the popup.
                if (!person.IsUnlocked || string.IsNullOrEmpty(person.GetNameData()))
                {
                    UpdateProfileState nameUpdateData =
                        GetNameUpdates(chunkStateClicked.ChunkState.GetProfileUpdatesForPerson(personId), personId);
                    // A null result means this person's updates contain no Name field, so no entry
                    // is added and the known name is used later.
                    if (nameUpdateData != null)
                    {
                        string newName = nameUpdateData.Data.Text;
                        newPersonNames.Add(personId, newName);
                    }
                }
            }

            return newPersonNames;
        }

        /// <summary>
        /// Shifts the open popup vertically by yOffset scaled by 100, so an offset of 0.5 moves it
        /// 50 local units up. The two-argument Vector3 constructor sets z to 0. This requires a
        /// window to exist, since _currentWindowUI is read without a check.
        /// </summary>
        public void AddWindowOffset(float yOffset)
        {
            _currentWindowUI.transform.localPosition = new Vector3(_currentWindowUI.transform.localPosition.x, _currentWindowUI.transform.localPosition.y + yOffset * 100);
        }

        /// <summary>
        /// Rebuilds the popup from scratch for the clicked chunk. Rows, buttons and footers are
        /// appended in order, and the layout is adjusted only after all of them exist. The tooltip
        /// is then filled, and the hover outline is computed from the window's final size and
        /// position.
        /// </summary>
        public void CreateWindow(DataChunk chunkClicked)
        {
            if (_currentWindowUI != null)
            {
                DestroyWindow();
            }

            GameObject screenUIObject = (GameObject)Instantiate(_windowPrefab);
            // Parenting to the ToolTip places the popup inside the tooltip's hierarchy; scale and
            // position are reset so it starts at the parent's origin at unit scale.
            screenUIObject.transform.SetParent(ToolTip.Instance.transform);
            screenUIObject.transform.localScale = Vector3.one;
            screenUIObject.transform.localPosition = Vector3.zero;
            ChunkWindow.ColorScheme colorScheme = GetColorScheme(chunkClicked);
            // Searches inactive children too and takes the first ChunkWindow found.
            ChunkWindow window = screenUIObject.GetComponentsInChildren<ChunkWindow>(true)[0];
            window.SetDataBackgroundColor(colorScheme);
            window.SetArrowColor(colorScheme);
            window.AddHeader(colorScheme);
            // Recorded before any rows are added, so a later CreateWindow or DestroyWindow always
            // reaches this popup.
            _currentWindowUI = screenUIObject;

            Dictionary<string, string> newPersonNameUpdates = GetNewPersonNameUpdates(chunkClicked);

            List<string> personUpdatesDisplayOrder = GetPersonUpdatesDisplayOrder(chunkClicked.ChunkState);

            int personCount = personUpdatesDisplayOrder.Count;

            Cosmos cosmos = Cosmos.GetInstance();

            for (int i = 0; i < personCount; ++i)
            {
                string updatedName;
                // A name taken from this chunk's own updates wins over the name NameResolver
                // already knows.
                if (!newPersonNameUpdates.TryGetValue(personUpdatesDisplayOrder[i], out updatedName))
                {
                    updatedName = NameResolver.Instance.GetKnownName(personUpdatesDisplayOrder[i]);
                }

                Person person = cosmos.GetPerson(personUpdatesDisplayOrder[i]);

                // Target persons get a portrait column; all others get a narrower side column and,
                // if still locked, an extra row saying a new profile will be created.
                if (person.IsTarget)
                {
                    window.AddTargetPersonDataColumn(colorScheme);
                    window.AddPortraitAndNameRow(colorScheme, personUpdatesDisplayOrder[i], updatedName);
                }
                else
                {
                    window.AddSidePersonDataColumn(colorScheme);
                    window.AddSidePersonNameRow(colorScheme, personUpdatesDisplayOrder[i], updatedName);

                    if (!person.IsUnlocked)
                        window.AddDataRow(colorScheme, Person.BaseData.Empty, "Create new profile");
                }

                List<UpdateProfileState> updates =
                    chunkClicked.ChunkState.GetProfileUpdatesForPerson(personUpdatesDisplayOrder[i]);
                if (updates != null)
                {
                    for (int j = 0; j < updates.Count; ++j)
                    {
                        // Portrait updates carry no readable text, so a fixed label is shown
                        // instead.
                        string field = updates[j].Field == Person.BaseData.Portrait
                            ? "new portrait"
                            : updates[j].Data.Text;

                        // Rewrites names inside the field text using the new names from this
                        // chunk, so a row mentioning a renamed person shows the new name.
                        string fieldText = NameResolver.Instance.GetUpdatedNames(field, newPersonNameUpdates);
                        window.AddDataRow(colorScheme, updates[j].Field, fieldText);
                    }
                }
                else
                {
                    Debug.LogError("There are no updates specified within the clicked chunk");
                }
            }

            // Submitted or conflicting chunks can be disabled, and disabled (ignored) chunks can
            // be enabled again; the other schemes get no button.
            if (colorScheme == ChunkWindow.ColorScheme.DataSubmitted ||
                colorScheme == ChunkWindow.ColorScheme.ConflictingUpdate)
                window.AddDisableButton(chunkClicked, colorScheme);
            else if (colorScheme == ChunkWindow.ColorScheme.DataDisabled)
                window.AddEnableButton(chunkClicked);

            if (chunkClicked.ChunkState.AlreadyHasMorePreciseData)
                window.AddMorePreciseDataFooter();

            // Collects each conflicting chunk that gets a linked footer, with its position among
            // the reachable chunks for its id; the tooltip receives these at the end.
            List<ChunkLinkOccurrence> chunkLinkOccurrences = new List<ChunkLinkOccurrence>();
            for (int i = 0; i < chunkClicked.ChunkState.ConflictingDataChunks.Count; i++)
            {
                string confictingChunkId = chunkClicked.ChunkState.ConflictingDataChunks[i];
                List<DataChunk> conflictingDataChunkList = Cosmos.GetInstance().GetDataChunks(confictingChunkId);
                List<DataChunk> conflictingDataChunk = null;
                // Only chunks whose document exists and is reachable through bookmarks are
                // considered; the others are treated as unknown.
                if (conflictingDataChunkList != null)
                {
                    conflictingDataChunk =
                        conflictingDataChunkList.Where(c => c.Document != null && c.Document.IsReachableByBookmarks())
                            .ToList();
                }

                if (conflictingDataChunk != null && conflictingDataChunk.Count > 0)
                {
                    int unknownConflictChunksCount = 0;
                    // If this chunk was inserted, or was deactivated because another chunk was
                    // inserted, the conflict is shown as already solved.
                    bool twoDataChunksWereConflictingBefore = chunkClicked.WasInsertedIntoProfile ||
                                                              chunkClicked.InactiveDueToInsertingOtherConflictingChunk;
                    int index = 0;
                    foreach (DataChunk conflictChunk in conflictingDataChunk)
                    {
                        Debug.LogError("conflictChunk chunk: " + conflictChunk + ", conflictChunk.WasDiscovered: " + conflictChunk.WasDiscovered +
                            ", conflictChunk.Document.IsReachableByBookmarks(): " + conflictChunk.Document.IsReachableByBookmarks() +
                            ", conflictChunk.ChunkStateUnlocked: " + conflictChunk.ChunkStateUnlocked);
                        // A conflicting chunk is linked by name only once it is both unlocked and
                        // discovered; otherwise it only raises the unknown count.
                        if (conflictChunk.ChunkStateUnlocked && conflictChunk.WasDiscovered)
                        {
                            // String concatenation, not addition, so an Id of "abc" at index 2
                            // gives the link id "abc2". The link strings built below use the same
                            // Id + index form, which keeps footers and links matched.
                            string chunkId = conflictChunk.Id + index;
                            string documentName = conflictChunk.Document.DisplayName;
                            if (twoDataChunksWereConflictingBefore)
                            {
                                window.AddFormerConflictSolvedFooter(documentName, chunkId, conflictChunk);
                            }
                            else
                            {
                                window.AddConflictFooter(documentName, chunkId, conflictChunk);
                            }

                            ChunkLinkOccurrence link = new ChunkLinkOccurrence();
                            link.Chunk = conflictChunk;
                            link.Index = index;
                            chunkLinkOccurrences.Add(link);
                        }
                        else
                        {
                            unknownConflictChunksCount++;
                        }

                        ++index;
                    }

                    // Unknown chunks for one conflict id are summed into a single footer rather
                    // than one footer each.
                    if (unknownConflictChunksCount > 0)
                    {
                        if (twoDataChunksWereConflictingBefore)
                        {
                            window.AddUnknownConflictFooterAlreadySolved(unknownConflictChunksCount);
                        }
                        else
                        {
                            window.AddUnknownConflictFooter(unknownConflictChunksCount);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("While openening Datachunk window: There is a conflict referenced with a chunk which wasn't yet created (most likely chat or phonecall) or it is not reachable due to website-update or insider device went offline.");
                    // Also reached when GetDataChunks returns null, so each unresolved conflict id
                    // still shows one unknown-conflict footer.
                    window.AddUnknownConflictFooter(1);
                }
            }

            // Runs after every row and footer has been added, so the width covers all content.
            window.AdjustLayoutToWindowWidth();

            // Builds the text lines for the tooltip, one per linked conflict plus one per group of
            // unknowns. It uses the same filtering, ordering and index counting as the footer loop
            // above, so each <link=Id+index> tag points to the chunk stored under that index.
            List<string> links = new List<string>();
            foreach (string confictingChunkId in chunkClicked.ChunkState.ConflictingDataChunks)
            {
                List<DataChunk> conflictingDataChunkList = Cosmos.GetInstance().GetDataChunks(confictingChunkId);
                List<DataChunk> conflictingDataChunk = null;
                if (conflictingDataChunkList != null)
                {
                    conflictingDataChunk =
                        conflictingDataChunkList.Where(c => c.Document != null && c.Document.IsReachableByBookmarks())
                            .ToList();
                }

                if (conflictingDataChunk != null && conflictingDataChunk.Count > 0)
                {
                    int unknownConflictChunksCount = 0;
                    bool twoDataChunksWereConflictingBefore = chunkClicked.WasInsertedIntoProfile ||
                                                              chunkClicked.InactiveDueToInsertingOtherConflictingChunk;
                    int index = 0;
                    foreach (DataChunk conflictChunk in conflictingDataChunk)
                    {
                        if (conflictChunk.ChunkStateUnlocked && conflictChunk.WasDiscovered)
                        {
                            if (twoDataChunksWereConflictingBefore)
                            {
                                links.Add("A conflict with another <link=" + conflictChunk.Id + index +
                                          "><u><i>datachunk</i></u></link> was already solved.");
                            }
                            else
                            {
                                links.Add("There is a conflict with another <link=" + conflictChunk.Id + index +
                                          "><u><i>datachunk</i></u></link>.");
                            }
                        }
                        else
                        {
                            unknownConflictChunksCount++;
                        }

                        ++index;
                    }

                    if (unknownConflictChunksCount > 0)
                    {
                        if (twoDataChunksWereConflictingBefore)
                        {
                            links.Add("A conflict with " + unknownConflictChunksCount +
                                      " unknown datachunk was already solved.");
                        }
                        else
                        {
                            links.Add("There is a conflict with " + unknownConflictChunksCount + " unknown datachunk.");
                        }
                    }
                }
                else
                {
                    links.Add("There is a conflict with unknown datachunks.");
                }
            }

            // Show the data chunk window with the new data.

            var chunkVerticalLayoutGroup = window._headerAndFooterContainer.GetComponentsInChildren<UnityEngine.UI.VerticalLayoutGroup>(true)[0];
            // The layout group is taken from the first VerticalLayoutGroup under the header and
            // footer container, searching inactive children too.
            ToolTip.Instance.SetHorizontalLayoutGroup(chunkVerticalLayoutGroup);
            // SetTooltip positions the tooltip against the chunk's bounds and reports whether the
            // chunk lies below it, which decides the arrow direction and the outline shape.
            bool chunkIsBelowTooltip = ToolTip.Instance.SetTooltip(chunkClicked.GetChunkBounds(), links.ToArray());

            if (chunkIsBelowTooltip && window != null)
            {
                window.FlipArrowToBottom();
            }

            if (chunkClicked == null)
            {
                Debug.LogError("The chunk is null");
            }

            // Computed after SetTooltip, so the window's position already reflects where the
            // tooltip placed it.
            var chunkWindowBounds = GetChunkWindowBounds(window.transform as RectTransform, chunkClicked.GetChunkBounds(), chunkIsBelowTooltip);
            window.SetChunkWindowHoverBounds(chunkWindowBounds);

            ToolTip.Instance.SetChunkLinks(chunkLinkOccurrences);
            // The tooltip's ignore toggle is enabled only when the chunk allows it, and it calls
            // back into the chunk to flip the ignore state.
            ToolTip.Instance.SetChunkIgnoreToggle(chunkClicked.CanBeIgnoredOrUnIngnored(), chunkClicked.ToggleChunkIgnore);
        }

        /// <summary>
        /// Returns the points of one outline that covers both the window and the chunk's text
        /// rectangles. The pointer can then move from chunk to popup without leaving the hover
        /// area. The window corners come from its position as the top-left corner and its sizeDelta
        /// scaled by the tooltip's factors. For example, position (100,500), size (200,100) and
        /// scale 1 give TR (300,500), BL (100,400) and BR (300,400).
        /// </summary>
        private Vector2[] GetChunkWindowBounds(RectTransform windowRectTrans, Vector2[] chunkBounds, bool aboveChunk)
        {
            Vector2 topLeftWindow = windowRectTrans.position;
            Vector2 topRightWindow = new Vector2(topLeftWindow.x + (windowRectTrans.sizeDelta.x * ToolTip.Instance.currentXScaleFactor), topLeftWindow.y);
            Vector2 bottomLeftWindow = new Vector2(topLeftWindow.x, topLeftWindow.y - (windowRectTrans.sizeDelta.y * ToolTip.Instance.currentYScaleFactor));
            Vector2 bottomRightWindow = new Vector2(topRightWindow.x, bottomLeftWindow.y);
            List<Vector2> boundPositions = new List<Vector2>();

            // chunkBounds holds four points per rectangle, and integer division drops any leftover
            // points; with fewer than four points, indexing chunkBounds[3] throws
            // IndexOutOfRangeException.
            int noBounds = chunkBounds.Length / 4;
            // The window sits below the chunk here. The outline starts at the first rectangle,
            // picks up later rectangles' index 2 and 3 points that reach past the window's right
            // edge, and walks round the window corners. It then returns through the remaining
            // rectangles' index 0 and 1 points in reverse order.
            if (!aboveChunk)
            {
                // The first rectangle's index 0 point is added only when its index 3 point lies
                // left of the window's left edge.
                if (chunkBounds[3].x < topLeftWindow.x)
                {
                    boundPositions.Add(chunkBounds[0]);
                }

                //add left chunk points
                boundPositions.Add(chunkBounds[1]);
                boundPositions.Add(chunkBounds[2]);


                if (chunkBounds[3].x > topRightWindow.x)
                {
                    boundPositions.Add(chunkBounds[3]);
                }

                //add all right chunk points that are inside the window x bound
                for (int i = 1; i < noBounds; i++)
                {
                    if (chunkBounds[i * 4 + 2].x >= topRightWindow.x)
                    {
                        boundPositions.Add(chunkBounds[i * 4 + 2]);
                        boundPositions.Add(chunkBounds[i * 4 + 3]);
                    }
                }

                // When the first rectangle ends before the window's right edge, the window's
                // top-right corner takes its place in the outline.
                if (chunkBounds[3].x < topRightWindow.x)
                    boundPositions.Add(topRightWindow);

                //add all remaining window points.
                boundPositions.Add(bottomRightWindow);
                boundPositions.Add(bottomLeftWindow);
                boundPositions.Add(topLeftWindow);

                // Stops before rectangle 0, whose index 0 and 1 points were already handled at the
                // start.
                for (int i = noBounds - 1; i > 0; --i)
                {
                    boundPositions.Add(chunkBounds[i * 4 + 0]);
                    boundPositions.Add(chunkBounds[i * 4 + 1]);
                }
            }
            else
            {
                //add bot left chunk points
                boundPositions.Add(chunkBounds[(noBounds - 1) * 4 + 1]);
                boundPositions.Add(chunkBounds[(noBounds - 1) * 4 + 0]);

                boundPositions.Add(chunkBounds[(noBounds - 1) * 4 + 3]);
                if (chunkBounds[(noBounds - 1) * 4 + 2].x > topRightWindow.x)
                    boundPositions.Add(chunkBounds[(noBounds - 1) * 4 + 2]);

                //add all right chunk points that are inside the window x bound
                for (int i = noBounds - 2; i >= 0; --i)
                {
                    if (chunkBounds[i * 4 + 2].x >= topRightWindow.x)
                    {
                        boundPositions.Add(chunkBounds[i * 4 + 3]);
                        boundPositions.Add(chunkBounds[i * 4 + 2]);
                    }
                }

                // This tests the first rectangle's index 3 point, as the other branch does, while
                // the loop above works from the last rectangle backward.
                if (chunkBounds[3].x < topRightWindow.x)
                    boundPositions.Add(bottomRightWindow);

                //add all remaining window points.
                boundPositions.Add(topRightWindow);
                boundPositions.Add(topLeftWindow);
                boundPositions.Add(bottomLeftWindow);

                // Only rectangles whose index 0 point lies at or left of the window's left edge
                // add their index 1 and 0 points.
                for (int i = 0; i < noBounds - 1; i++)
                {
                    if (chunkBounds[i * 4 + 0].x <= bottomLeftWindow.x)
                    {
                        boundPositions.Add(chunkBounds[i * 4 + 1]);
                        boundPositions.Add(chunkBounds[i * 4 + 0]);
                    }
                }
            }

            return boundPositions.ToArray();
        }

        // We will start with the persons from the last known profile, so we get the order that the names had in the
        // name bar. After that we will add any new person that was not known before
        List<string> GetPersonUpdatesDisplayOrder(NewDataChunkState state)
        {
            // Target persons collected in key order; the first person of the updates is kept out
            // here and placed at the front below.
            List<string> personList = new List<string>();
            List<string> sidePersonIds = new List<string>();

            Cosmos cosmos = Cosmos.GetInstance();
            foreach (string personId in state.ProfileUpdateStates.Keys)
            {
                if (personId == state.FirstPersonInUpdates)
                    continue;

                bool isTargetPerson = cosmos.GetPerson(personId).IsTarget;

                if (isTargetPerson)
                    personList.Add(personId);
                else
                    sidePersonIds.Add(personId);
            }
            // Inserted at position 0 even if that id is not among the update keys. For example,
            // keys [A side, B target] with FirstPersonInUpdates C give [C, B, A].
            if (!string.IsNullOrEmpty(state.FirstPersonInUpdates))
            {
                personList.Insert(0, state.FirstPersonInUpdates);
            }
            
            // Side persons always follow all target persons, keeping their key order.
            personList.AddRange(sidePersonIds);

            return personList;
        }

        /// <summary>
        /// Find updates which update the name of a person in a list
        /// </summary>
        UpdateProfileState GetNameUpdates(List<UpdateProfileState> updates, string personId)
        {
            // Returns the first update that sets the Name field for this person, or null if none
            // does. Enumerating a null list throws NullReferenceException.
            foreach (UpdateProfileState update in updates)
            {
                if (update.Field == Person.BaseData.Name && update.PersonId == personId)
                {
                    return update;
                }
            }
        
            return null;
        }

        // Data Type for sending data to showWindow
        public struct ChunkLinkOccurrence
        {
            /// <summary>
            /// The conflicting chunk a footer link opens.
            /// </summary>
            public DataChunk Chunk;
            /// <summary>
            /// Position of the chunk among the reachable chunks for its conflict id; appended to
            /// the chunk Id to form the link id used in footers and tooltip text.
            /// </summary>
            public int Index;
        }

    }
}
