/*
 * Holds one player's saved session: profile fields, per-day progress arrays, and dictionaries of
 * bookmarks, chunks and flow states. Unity's serializer skips Dictionary fields, so each
 * dictionary is mirrored by a key list and a value array. OnBeforeSerialize copies the
 * dictionaries into those pairs, and GetObjectData writes the pairs plus the plain fields. The
 * serialization constructor reads them back, and OnAfterDeserialize rebuilds the dictionaries from
 * them. Writing therefore needs OnBeforeSerialize first, and reading needs OnAfterDeserialize
 * after the constructor, or the dictionaries stay empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Orwell.Applications;
using UnityEngine;

namespace Orwell.Saving
{
    [Serializable]
    public class SaveGame : ISerializable, ISerializationCallbackReceiver
    {
        public uint AppID;
        public string PlayerName;
        public int PlayerPortrait;
        public string CustomPortaitFileName;
        /// <summary>
        /// The query methods filter these entries on their AppType, Index, WasVisited and
        /// FoundDuringSession values.
        /// </summary>
        public Dictionary<string, BookmarkInfo> SessionBookmarks;
        /// <summary>
        /// _bookmarkPresenceIds and _bookmarkInfos form a parallel pair where key i belongs with
        /// value i; they hold current data only after OnBeforeSerialize has run or a save has been
        /// read.
        /// </summary>
        [SerializeField]
        private List<string> _bookmarkPresenceIds;
        [SerializeField]
        private BookmarkInfo[] _bookmarkInfos;
        /// <summary>
        /// Older saves lack this dictionary's flattened pair, and then it loads as an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, int> SessionBookmarksFoundAtDay;
        [SerializeField]
        private List<string> _bookmarkFoundPresenceIds;
        [SerializeField]
        private int[] _bookmarkFoundInfos;
        public Dictionary<string, ChunkInfo> SessionChunks;
        public Dictionary<long, int> WaitingStateCounts; 
        [SerializeField] 
        private List<long> _waitingStateIds; 
        [SerializeField] 
        private int[] _waitingStateCounts;
        /// <summary>
        /// These two lists are written and read as they are, with no flattened mirror;
        /// ExecutedStates is also checked when deciding which newly added flow states to skip on
        /// load.
        /// </summary>
        public List<string> VisitedHyperLinkTargetIds;
        public List<long> ExecutedStates;
        [SerializeField]
        private List<string> _sessionChunkIds;
        [SerializeField]
        private ChunkInfo[] _sessionChunkInfos;
        public Dictionary<long, StateInfo> SessionStates;
        [SerializeField]
        private List<long> _sessionStateIds;
        [SerializeField]
        private StateInfo[] _sessionStateInfos;
        /// <summary>
        /// Both arrays have one slot per game day, sized from the current product's day count;
        /// GetLastFlowIndex walks DayConditionMetCounts up to that count.
        /// </summary>
        public int[] DayConditionMetCounts = new int[ProductManager.CurrentProduct.GamedayCount];
        /// <summary>
        /// Per day, the number of flow change sets the save was made against, compared with this
        /// build's count by IsIncompatibleDueToNewerVersionThanCurrentBuild.
        /// </summary>
        public int[] LevelFlowVersionNumbers = new int[ProductManager.CurrentProduct.GamedayCount];
        public bool TickerIsActive;
        public bool DebriefingIsOpened;

        /// <summary>
        /// A fresh save has empty collections, portrait -1 and the running build's app id. The day
        /// arrays stay all zero, so GetCurrentDay returns 1 and every day's flow version is 0. The
        /// flattened pairs stay null until OnBeforeSerialize.
        /// </summary>
        public SaveGame()
        {
            SessionBookmarks = new Dictionary<string, BookmarkInfo>();
            SessionBookmarksFoundAtDay = new Dictionary<string, int>();
            SessionChunks = new Dictionary<string, ChunkInfo>();
            WaitingStateCounts = new Dictionary<long, int>();
            SessionStates = new Dictionary<long, StateInfo>();
            VisitedHyperLinkTargetIds = new List<string>();
            PlayerName = string.Empty;
            PlayerPortrait = -1;
            CustomPortaitFileName = string.Empty;
            AppID = SteamManager.APP_ID;
            ExecutedStates = new List<long>(); 
            DayConditionMetCounts = new int[ProductManager.CurrentProduct.GamedayCount];
        }

        /// <summary>
        /// Reads only the flattened pairs and plain fields, and leaves the dictionaries empty until
        /// OnAfterDeserialize rebuilds them. Keys read outside a try block are required, because
        /// GetValue and the typed getters throw SerializationException when a key is absent.
        /// </summary>
        public SaveGame(SerializationInfo info, StreamingContext ctxt)
        {
            SessionBookmarks = new Dictionary<string, BookmarkInfo>();
            _bookmarkPresenceIds = info.GetValue("_bookmarkPresenceIds", typeof(List<string>)) as List<string>;
            _bookmarkInfos = info.GetValue("_bookmarkInfos", typeof(BookmarkInfo[])) as BookmarkInfo[];

            try {
                // If either key is missing, at least one of the two fields stays null, and
                // OnAfterDeserialize then builds an empty dictionary.
                _bookmarkFoundPresenceIds = info.GetValue("_bookmarkFoundPresenceIds", typeof(List<string>)) as List<string>;
                _bookmarkFoundInfos = info.GetValue("_bookmarkFoundInfos", typeof(int[])) as int[];
            } catch (SerializationException bookmarkFoundNotFoundException) {
                Debug.Log("_bookmarkFoundPresenceIds and _bookmarkFoundInfos is not in the savegame definition, because the savegame is of an older version than the introduction of tracking when a bookmark got found:\n" + bookmarkFoundNotFoundException);
                
            } 
            
            SessionChunks = new Dictionary<string, ChunkInfo>();
            _sessionChunkIds = info.GetValue("_sessionChunkIds", typeof(List<string>)) as List<string>;
            _sessionChunkInfos = info.GetValue("_sessionChunkInfos", typeof(ChunkInfo[])) as ChunkInfo[];
            
            WaitingStateCounts = new Dictionary<long, int>();
            try {
                // If either key is missing, the catch resets both, so the pair keeps equal lengths
                // and rebuilds as an empty dictionary.
                _waitingStateIds = info.GetValue("_waitingStateIds", typeof(List<long>)) as List<long>;
                _waitingStateCounts = info.GetValue("_waitingStateCounts", typeof(int[])) as int[];
            } catch (SerializationException waitingStateException) { 
                // these two values are not in the old savegames, so if that's the case then simply set them to empty.
                _waitingStateIds = new List<long>(); 
                _waitingStateCounts = new int[0];
                Debug.LogWarning("_waitingStateIds and _waitingStateCounts are not in the savegame definition: " + waitingStateException);
            }
            
            SessionStates = new Dictionary<long, StateInfo>();
            _sessionStateIds = info.GetValue("_sessionStateIds", typeof(List<long>)) as List<long>;
            _sessionStateInfos = info.GetValue("_sessionStateInfos", typeof(StateInfo[])) as StateInfo[];
            
            VisitedHyperLinkTargetIds = info.GetValue("VisitedHyperLinkTargetIds", typeof(List<string>)) as List<string>;
            ExecutedStates = info.GetValue("ExecutedStates", typeof(List<long>)) as List<long>;
            
            DayConditionMetCounts = new int[ProductManager.CurrentProduct.GamedayCount];
            // The saved array replaces the one just sized, so its length is whatever the save
            // holds.
            DayConditionMetCounts = info.GetValue("DayConditionMetCounts", typeof(int[])) as int[];
            
            LevelFlowVersionNumbers = new int[ProductManager.CurrentProduct.GamedayCount];
            LevelFlowVersionNumbers = info.GetValue("LevelFlowVersionNumbers", typeof(int[])) as int[];
            
            TickerIsActive = info.GetBoolean("TickerIsActive");
            PlayerName = info.GetValue("PlayerName", typeof(string)) as string;
            PlayerPortrait = info.GetInt32("PlayerPortrait");
            
            try {
                // This field has no initializer, so for older saves it stays null rather than
                // empty.
                CustomPortaitFileName = info.GetString("CustomPortaitFileName");
            } catch (SerializationException customPortraitsException) {
                Debug.LogWarning("CustomPortaitFileName is not in the savegame definition, because the savegame is of an older version than the introduction of custom portraits: " + customPortraitsException); 
            }
            
            try {
                AppID = info.GetUInt32("AppID");
            } catch (SerializationException appNumberException) 
            {
                //appid is not in the old savegames, so if that's the case then the value simply stays zero.
                Debug.LogWarning("AppNumber is not in the savegame definition, because the savegame is of an older version than the introduction of appIds: " + appNumberException); 
            }
            
            DebriefingIsOpened = info.GetBoolean("DebriefingIsOpened");
        }
        
        /// <summary>
        /// Writes the flattened pairs, not the dictionaries, so OnBeforeSerialize must refresh them
        /// first. The names here must match those the constructor reads, or existing saves fail to
        /// load or fall back to defaults.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_bookmarkPresenceIds", _bookmarkPresenceIds);
            info.AddValue("_bookmarkInfos", _bookmarkInfos);
            info.AddValue("_bookmarkFoundPresenceIds", _bookmarkFoundPresenceIds);
            info.AddValue("_bookmarkFoundInfos", _bookmarkFoundInfos);
            info.AddValue("_sessionChunkIds", _sessionChunkIds);
            info.AddValue("_sessionChunkInfos", _sessionChunkInfos);
            info.AddValue("_sessionStateIds", _sessionStateIds);
            info.AddValue("_sessionStateInfos", _sessionStateInfos);
            info.AddValue("_waitingStateIds", _waitingStateIds);
            info.AddValue("_waitingStateCounts", _waitingStateCounts);
            info.AddValue("TickerIsActive", TickerIsActive);
            info.AddValue("DebriefingIsOpened", DebriefingIsOpened);
            info.AddValue("VisitedHyperLinkTargetIds", VisitedHyperLinkTargetIds);
            info.AddValue("PlayerName", PlayerName);
            info.AddValue("PlayerPortrait", PlayerPortrait);
            info.AddValue("CustomPortaitFileName", CustomPortaitFileName);
            info.AddValue("ExecutedStates", ExecutedStates);
            info.AddValue("AppID", AppID);
            info.AddValue("DayConditionMetCounts", DayConditionMetCounts);
            info.AddValue("LevelFlowVersionNumbers", LevelFlowVersionNumbers);
        }

        public void OnBeforeSerialize()
        {
            // Keys and Values of one Dictionary enumerate in the same order, so key i and value i
            // come from the same entry. Each call takes fresh copies, so later edits to the
            // dictionaries are missing until it runs again.
            _bookmarkPresenceIds = SessionBookmarks.Keys.ToList();
            _bookmarkInfos = SessionBookmarks.Values.ToArray();
            
            _bookmarkFoundPresenceIds = SessionBookmarksFoundAtDay.Keys.ToList();
            _bookmarkFoundInfos = SessionBookmarksFoundAtDay.Values.ToArray();
            
            _sessionChunkIds = SessionChunks.Keys.ToList();
            _sessionChunkInfos = SessionChunks.Values.ToArray();
            
            _waitingStateIds = WaitingStateCounts.Keys.ToList(); 
            _waitingStateCounts = WaitingStateCounts.Values.ToArray();
            
            _sessionStateIds = SessionStates.Keys.ToList();
            _sessionStateInfos = SessionStates.Values.ToArray();
        }

        /// <summary>
        /// Uses the keys to reconstruct the dictionary.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Pairs each key with the value at its own position. For example, keys ["a","b"] with
            // infos [A,B] map "b" through IndexOf to 1 and so to B. A duplicate key or a null list
            // makes ToDictionary throw, and a value array shorter than its key list throws
            // IndexOutOfRangeException.
            SessionBookmarks = _bookmarkPresenceIds.ToDictionary(x => x, x => _bookmarkInfos[_bookmarkPresenceIds.IndexOf(x)]);
            
            if (_bookmarkFoundPresenceIds != null && _bookmarkFoundInfos != null) {
              SessionBookmarksFoundAtDay = _bookmarkFoundPresenceIds.ToDictionary(x => x, x => _bookmarkFoundInfos[_bookmarkFoundPresenceIds.IndexOf(x)]);  
            } else {
                SessionBookmarksFoundAtDay = new Dictionary<string, int>();
            }
            
            SessionChunks = _sessionChunkIds.ToDictionary(x => x, x => _sessionChunkInfos[_sessionChunkIds.IndexOf(x)]);
            
            SessionStates = _sessionStateIds.ToDictionary(x => x, x => _sessionStateInfos[_sessionStateIds.IndexOf(x)]);
            
            WaitingStateCounts = _waitingStateIds.ToDictionary(x => x, x => _waitingStateCounts[_waitingStateIds.IndexOf(x)]);
        }

        /// <summary>
        /// Matches on both the found flag and the app type. AppType is stored as an int, so the
        /// enum is cast before comparing. Results come in dictionary enumeration order, unsorted.
        /// </summary>
        public List<string> GetAllBookmarksFoundDuringSessionByAppType(App.AppType type)
        {
            var retList = new List<string>();
            var tmpBookmarkKeys = SessionBookmarks.Keys.ToList();
            for (int i = 0; i < tmpBookmarkKeys.Count; i++) {
                var presenceId = tmpBookmarkKeys[i];
                var info = SessionBookmarks[presenceId];
                if (info.FoundDuringSession && info.AppType == (int)type) {
                    retList.Add(presenceId);
                }
            }
            return retList;
        }
        
        /// <summary>
        /// With sortByIndex, matches are ordered by each bookmark's Index. OrderBy is stable, so
        /// equal indexes keep enumeration order.
        /// </summary>
        public List<string> GetAllBookmarksByAppType(App.AppType type, bool sortByIndex = true)
        {
            var retList = new List<string>();
            var tmpBookmarkKeys = SessionBookmarks.Keys.ToList();
            for (int i = 0; i < tmpBookmarkKeys.Count; i++) {
                var presenceId = tmpBookmarkKeys[i];
                if (SessionBookmarks[presenceId].AppType == (int)type) {
                    retList.Add(presenceId);
                }
            }

            if (sortByIndex == true) {
                retList = retList.OrderBy(x => SessionBookmarks[x].Index).ToList();
            }
            
            return retList;
        }

        /// <summary>
        /// Returns the key of every bookmark whose WasVisited flag is set, regardless of app type.
        /// </summary>
        public List<string> GetAllVisitedBookmarks()
        {
            var retList = new List<string>();
            var tmpBookmarkKeys = SessionBookmarks.Keys.ToList();
            for (int i = 0; i < tmpBookmarkKeys.Count; i++) {
                var presenceId = tmpBookmarkKeys[i];
                if (SessionBookmarks[presenceId].WasVisited) {
                    retList.Add(presenceId);
                }
            }
            return retList;
        }
        
        /// <summary>
        /// Turns the zero-based flow index into a 1-based day number.
        /// </summary>
        public int GetCurrentDay() 
        {
            return this.GetLastFlowIndex() + 1; 
        }

        /// <summary>
        /// Returns the index of the last day before the first zero count. With 4 days and counts
        /// [2,1,0,0], the loop meets zero at i = 2 and returns 1, so GetCurrentDay gives 2. With no
        /// zeros it returns 3.
        /// </summary>
        public int GetLastFlowIndex()
        {
            // Without this guard, the loop would return -1 for a zero at index 0. Because of it,
            // no day met and only day 0 met both give 0.
            if (DayConditionMetCounts[0] == 0) { 
                return 0;
            }
            for(int i = 0; i < ProductManager.CurrentProduct.GamedayCount; ++i) {
                if (DayConditionMetCounts[i] == 0) {
                    return i - 1;
                }
            }
            return ProductManager.CurrentProduct.GamedayCount - 1;
        }

        public bool IsIncompatibleDueToNewerVersionThanCurrentBuild()
        {
            // A day whose saved version exceeds this build's change-set count came from a newer
            // build; for example, version 5 against 3 change sets returns true. Equal counts pass,
            // and days without a flow object are skipped.
            for (int i = 0; i < LevelFlowVersionNumbers.Length; ++i) {
                FlowStateCollectionObject fsco = FlowData.GetFlowStateCollectionObject(i);
                if (fsco != null && LevelFlowVersionNumbers[i] > fsco._flowChangesReferences.Count) {
                    return true;
                }
            }
            return false;
        }
    }
}
