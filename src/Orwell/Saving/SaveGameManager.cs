/*
 * Keeps one SaveGame session in memory, mirrors gameplay progress into it, writes it to disk with
 * a BinaryFormatter and replays a saved session into the game at load time. Gameplay code records
 * progress through the Add… and Save… methods, and the condition and if-else methods can trigger
 * an autosave. Loading is a cooperative protocol. UpdateGame primes _conditionMetStates with every
 * saved state id, and the flow system then asks RequestConditionMetStateFromSession and calls
 * IncreaseLoadingConditionMetCount for each state it replays. CheckEndOfLoadingProcessRoutine
 * finishes once every day's replayed count matches the saved count. Rewinding trims a session to
 * an earlier day, and the bookmark cleanup for it runs at the end of the next load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using UnityEngine;
using Orwell.Documents;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.DataDrops;
using Ionic.Zlib;
using System.Text;

namespace Orwell.Saving {
	/// <summary>
	/// Scene-persistent singleton; every member that touches CurrentSession assumes Start,
	/// UpdateGame or RewindSavegame has already set it.
	/// </summary>
	public class SaveGameManager : MonoBehaviour {		
		/// <summary>
		/// This is the end of the file extension (savegame)
		/// </summary>
		public static readonly string SAVEGAME_ABBREVIATION = ".osg";

		/// <summary>
		/// Prefix of profile save names; searches combine it with a wildcard and the product's
		/// extension, and DeleteLastExistingLocalSaveGame appends a number from 4 down to 1.
		/// </summary>
		public static readonly string SAVEGAME_DEFAULT_NAME = "profile";
		
		/// <summary>
		/// When true, DecideSaveGameOnStart reads the session through SteamCloudReadWrite instead
		/// of the newest local file.
		/// </summary>
		public bool LoadFromSteam = false;
		
		/// <summary>
		/// Suppresses writes in SaveSessionToFile unless the caller passes forceSaving, as
		/// RewindSavegame does.
		/// </summary>
		public bool DontSaveGame = false;
		/// <summary>
		/// Only honoured in the editor, because Start clears it in any other build.
		/// </summary>
		public bool LoadSaveGameOnStart = true;

		/// <summary>
		/// Full path of the file that LoadSessionFromFile reads; the export methods and
		/// GetAllSaveGamesWithPath also overwrite or derive paths from it.
		/// </summary>
		public string LoadingSaveGamePath = "";
		/// <summary>
		/// Folder used only for saves triggered with fromInspectorButton; the default saves go to
		/// GetDefaultLocalSavegamePath.
		/// </summary>
		public string SavingSaveGamePath = "";
		/// <summary>
		/// File name for writes; the default-folder path appends the product extension only when
		/// the name lacks it.
		/// </summary>
		public string SavingSaveGameName = "";

		/// <summary>
		/// For manual saves, replaces SavingSaveGameName with a time-stamped generic name.
		/// </summary>
		public bool UseGenericName = false;
		/// <summary>
		/// Enables the autosave in AddPositiveConditionStateToSession and
		/// AddIfElseOutcomeToSession; AddWaitingStateCountToSession ignores it.
		/// </summary>
		public bool SaveOnConditionMet = false;

		/// <summary>
		/// Cursor into CurrentSession.ExecutedStates during loading, advanced by
		/// IncreaseLoadingExecutedStateCount and read by GetNextExecutedStateId.
		/// </summary>
		private int _executedStateCount = 0;

		/// <summary>
		/// Number of next-day overlays started during this load, compared with the flow count and
		/// the session's last flow index.
		/// </summary>
		private int _timesTransitionedToNextDay = 0;
		/// <summary>
		/// Per-day count of saved conditions replayed so far in this load, indexed like
		/// CurrentSession.DayConditionMetCounts; it is sized from the product's day count when the
		/// object is constructed.
		/// </summary>
		private int[] _dayLoadingConditionMetCounts = new int[ProductManager.CurrentProduct.GamedayCount];
		/// <summary>
		/// Set once the end-of-load routine has passed its checks, so later calls of
		/// CheckEndOfLoadingProcess return at once.
		/// </summary>
		private bool _endingLoadProcess = false;
		private float _loadingStartingTime = 0.0f;

		/// <summary>
		/// Set by CheckTransitionToNextDay when the replay reaches the build's last flow; combined
		/// with savegameMoreDaysThanBuild it forces the debriefing window open.
		/// </summary>
		private bool _allBuildDaysFullyPlayed = false;

		/// <summary>
		/// One-shot flag from RewindSavegame telling PerformLoadingRewindedSavegameMeasures to
		/// strip bookmarks past _rewindSavegameToDay.
		/// </summary>
		private bool _loadingRewindedSavegame = false;
		private int _rewindSavegameToDay = -1;

		public static SaveGameManager Instance { get; private set; }
		/// <summary>
		/// The live session all recording methods write into; the end-of-load routine also reads it
		/// to restore bookmarks and chunks.
		/// </summary>
		public SaveGame CurrentSession { get; private set; }

		/// <summary>
		/// True from UpdateGame until the end-of-load routine finishes; while it is true, autosaves
		/// are suppressed and the progress and diagnostic methods report on the load.
		/// </summary>
		public bool UpdatingGameFromSaveGame { get; private set; }

		/// <summary>
		/// Saved state id to "requested during this load"; UpdateGame fills it with false values
		/// and RequestConditionMetStateFromSession flips them to true.
		/// </summary>
		private Dictionary<long, bool> _conditionMetStates = new Dictionary<long, bool>();

		/// <summary>
		/// Diagnostic map from state name to whether the save contained it; it is only read by
		/// PrintRequestedStatesFromSaveGame and is never cleared here.
		/// </summary>
		private Dictionary<string, bool> loadedStates = new Dictionary<string, bool>();

		/// <summary>
		/// The first instance becomes Instance and survives scene loads. A later duplicate hands
		/// its SaveOnConditionMet value to the survivor before destroying itself, so each scene can
		/// still set that option.
		/// </summary>
		void Awake() {
			if (Instance == null) {
				Instance = this;
				DontDestroyOnLoad(this.gameObject);
			}
			else {
				Instance.SaveOnConditionMet = this.SaveOnConditionMet;
				Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// Outside the editor no save is loaded here, and the game starts with an empty session
		/// until a menu calls UpdateGame or RewindSavegame.
		/// </summary>
		void Start() {
			if(!Application.isEditor) {
				LoadSaveGameOnStart = false;
			}

			if (LoadSaveGameOnStart) {
				DecideSaveGameOnStart();
				UpdateGame();
			}
			else {
				CurrentSession = new SaveGame();
			}
		}

		/// <summary>
		/// Clears every per-load counter so a second load in the same run starts from zero; the
		/// array is reallocated in case the product's day count differs from the one used at
		/// construction.
		/// </summary>
		public void ResetLoadingParameter() {
			_executedStateCount = 0;
			_timesTransitionedToNextDay = 0;
			_conditionMetStates.Clear();
			_endingLoadProcess = false;
			_dayLoadingConditionMetCounts = new int[ProductManager.CurrentProduct.GamedayCount];
		}

		/// <summary>
		/// Builds the folder from the user's Documents folder with forward slashes; the trailing
		/// slash lets callers append a file name directly to FullName.
		/// </summary>
		public static DirectoryInfo GetDefaultLocalSavegamePath() {
			string tempDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/");			
			tempDirectory += "/My Games/Orwell/";			
			return new DirectoryInfo(tempDirectory);
		}

		//call this when a flowstate chunk has been submitted
		public void AddSubmittedChunkToSession(string chunkID) {
			// The SessionChunks entries are read, changed and stored back, because the local
			// variable is written back through the indexer after each change.
			Dictionary<string, ChunkInfo> _chunkProperties = CurrentSession.SessionChunks;

			ChunkInfo _chunkInfoVar;
			if (_chunkProperties.TryGetValue(chunkID, out _chunkInfoVar)) {
				_chunkInfoVar.WasSubmitted = true;
				_chunkProperties[chunkID] = _chunkInfoVar;
			} else if(FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode) { //virtual chunks are created, but we don't know if the player discovered them yet, so add them to the session
				_chunkProperties.Add(chunkID, new ChunkInfo() { WasSubmitted = true });
			} else {
				Debug.LogError("Tried to add a submitted chunk to the session that was not discovered yet! (Not exisiting in dictionary): " + chunkID);
			}
		}

		/// <summary>
		/// This saves the global savegame variable to the current savegame
		/// <param name="fromInspectorButton">
		///Boolean that states if the savegame has been saved via settings menu > savegame > button "(manual) save game"
		/// </param>
		///<param name="customSession">
		/// Custom session that is saved instead of the currently loaded session. This is useful if you want to save a seperate session.
		/// </param>
		/// </summary>
		public void SaveSessionToFile(bool fromInspectorButton = false, SaveGame customSession = null, bool forceSaving = false) {
			try {
				// Runs before the DontSaveGame check, so bookmark order is copied into
				// CurrentSession even when no file is written.
				OnBeforeSavingSession();

				if (DontSaveGame && !forceSaving) {
					return;
				}

				String SAVEGAME_FILE_EXTENSION = ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;
				// A customSession of null means the live session; RewindSavegame passes its own
				// trimmed session here.
				SaveGame save = customSession;

				if (save == null) {
					save = CurrentSession;
				}

				// The session goes to the cloud folder first and then to the local Documents copy;
				// an exception in either one skips the rest and is handled below.
				SteamCloudReadWrite.WriteSessionToSteamFolder(save, SavingSaveGameName + SAVEGAME_FILE_EXTENSION);

				WriteSessionToDocumentsFolder(save, SAVEGAME_FILE_EXTENSION, fromInspectorButton);
			}
			catch (Exception e) {
				Debug.LogError("COULDN'T SAVE GAME: " + e);
				// Failures are appended to a log file beside the saves, each line prefixed with a
				// month/weekday/day/time/year stamp; if that write fails too, only the console
				// keeps the error.
				string logPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\My Games\\Orwell\\OrwellLog.txt";
				try {
					using (StreamWriter writer = new StreamWriter(logPath, true)) {
						string dateFormat = "MMM ddd d HH:mm yyyy";
						writer.WriteLine(DateTime.Now.ToString(dateFormat) + ": " + e);
						writer.WriteLine("\n");
					}
				}
				catch (Exception logException) {
					Debug.LogError("COULDN'T CREATE SAVEGAME ERROR FILE due to error: " + logException);
				}
			}
		}

		/// <summary>
		/// Chooses the target path and then serializes. Manual saves go to SavingSaveGamePath,
		/// either as "savegame" plus an _HH-mm-ss_dd-MM-yy stamp plus the extension or under
		/// SavingSaveGameName exactly as given. Every other save goes to the default folder, which
		/// is created on demand. There a name such as "profile2" becomes "profile2" plus the
		/// extension.
		/// </summary>
		private void WriteSessionToDocumentsFolder(SaveGame session, string fileExt, bool fromInspectorButton) {
			string fullPath;
			if (fromInspectorButton) {
				if (UseGenericName) {
					fullPath = SavingSaveGamePath + "\\savegame" + DateTime.Now.ToString("_HH-mm-ss_dd-MM-yy") + fileExt;
				}
				else {
					fullPath = SavingSaveGamePath + "\\" + SavingSaveGameName;
				}
			}
			else {
				DirectoryInfo directory = GetDefaultLocalSavegamePath();
				if (!directory.Exists) {
					directory.Create();
				}
				string savegamePath = GetDefaultLocalSavegamePath().FullName + SavingSaveGameName;
				if (!savegamePath.EndsWith(fileExt)) {
					savegamePath += fileExt;
				}				
				fullPath = savegamePath;
			}
			
			// FileMode.Create truncates an existing file of the same name, so each save fully
			// replaces the previous one.
			Stream stream = File.Open(fullPath, FileMode.Create);
			BinaryFormatter formatter = new BinaryFormatter();
			// The same binder type is set on the loading side in LoadSessionFromFile and on
			// ImportJsonToSaveGame.
			formatter.Binder = new VersionDeserializationBinder();

			Debug.LogFormat("Writing savegame '{0}' to disk" , fullPath);

			try {
				// Lets the session convert its runtime structures into serializable form before
				// the formatter walks it; loading calls OnAfterDeserialize for the reverse.
				session.OnBeforeSerialize();
				formatter.Serialize(stream,session);
			}
			finally {
				stream.Close();
			}
		}

		public void DeleteLocalSaveGame(String savegameName) {
			// Expects a bare profile name; the product extension is appended here.
			string savegamePath = GetDefaultLocalSavegamePath().FullName + savegameName + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;
			System.IO.File.Delete(savegamePath);
		}

		/// <summary>
		/// Saves data before sessions are serialized to savegame format (e.g. dictionaries are not savegame compliant, instead lists are used)
		/// </summary>
		private void OnBeforeSavingSession() {
			// Only runs when both presenters exist, so a save made before those applications are
			// set up keeps the stored bookmark indices unchanged.
			if (ApplicationManager.Reader != null && ApplicationManager.Insider != null) {
				List<string> webBookmarkInSiblingOrder = ApplicationManager.Reader.BookmarkPresenter.GetWebsiteIdsOfCurrentBookmarksSortedBySiblingIndex();
				List<string> insiderBookmarkInSiblingOrder = ApplicationManager.Insider.BookmarkPresenter.GetInsiderDocIdsOfCurrentBookmarksSortedBySiblingIndex();

				Dictionary<string, BookmarkInfo> _bookmarkProperties = CurrentSession.SessionBookmarks;

				// Each list is numbered from 0 on its own, so a website bookmark and an insider
				// bookmark can share an Index; sorting on load is done per app type.
				for (int i = 0; i < webBookmarkInSiblingOrder.Count; i++) {
					string linkId = webBookmarkInSiblingOrder[i];
					BookmarkInfo _bookmarkInfoVar;
					if (_bookmarkProperties.TryGetValue(linkId, out _bookmarkInfoVar)) {
						_bookmarkInfoVar.Index = i;
						_bookmarkProperties[linkId] = _bookmarkInfoVar;
					}
					else {
						// New entries get the raw app-type value 0 here and 3 in the insider loop
						// below, matching the (int) casts of App.AppType used elsewhere.
						_bookmarkProperties.Add(linkId, new BookmarkInfo() { AppType = 0, Index = i});
					}
				}

				for (int i = 0; i < insiderBookmarkInSiblingOrder.Count; i++) {
					string linkId = insiderBookmarkInSiblingOrder[i];
					BookmarkInfo _bookmarkInfoVar;
					if (_bookmarkProperties.TryGetValue(linkId, out _bookmarkInfoVar)) {
						_bookmarkInfoVar.Index = i;
						_bookmarkProperties[linkId] = _bookmarkInfoVar;
					}
					else {
						_bookmarkProperties.Add(linkId, new BookmarkInfo() { AppType = 3, Index = i });
					}
				}
			}
		}

		/// <summary>
		/// Reads LoadingSaveGamePath. A missing file makes File.Open throw to the caller; a
		/// deserialization error is only logged, and the method then returns null.
		/// </summary>
		private SaveGame LoadSessionFromFile() {
			String path = LoadingSaveGamePath;

			Stream stream = File.Open(path, FileMode.Open);
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new VersionDeserializationBinder();
			SaveGame data = null;
			
			Debug.LogWarning("Reading savegame from disk");

			try {
				data = (SaveGame)formatter.Deserialize(stream);
				// Rebuilds the runtime structures that OnBeforeSerialize flattened, so the session
				// is usable right after loading.
				data.OnAfterDeserialize();
			}
			catch (Exception e) {
				Debug.LogWarning("Could not read " + path + ".\n Exception: " + e);
			}
			stream.Close();
			return data;
		}

		/// <summary>
		/// Uses Unity's JsonUtility, so only fields that utility can serialize are restored; the
		/// counterpart is ExportSaveGameToJson.
		/// </summary>
		private SaveGame LoadJSONSaveGameFromFile(string path) {
			string jsonString = File.ReadAllText(path);
			SaveGame data = JsonUtility.FromJson<SaveGame>(jsonString);

			return data;
		}

		/// <summary>
		/// Lists matching files in the default save folder, newest LastWriteTime first, so index 0
		/// is the most recently written save. The argument is a search suffix, for example an
		/// extension, and is prefixed with "*".
		/// </summary>
		public string[] GetFileListViaType(string fileTypeAbreviation) {
			DirectoryInfo directory = GetDefaultLocalSavegamePath();
			if (!directory.Exists) {
				directory.Create();
			}

			FileInfo[] gamePath =
				(new DirectoryInfo(GetDefaultLocalSavegamePath().FullName)).GetFiles("*" + fileTypeAbreviation).OrderByDescending(f => f.LastWriteTime).ToArray();

			String[] strings = new String[gamePath.Length];
			for (int i = 0; i < gamePath.Length; i++) {
				strings[i] = gamePath[i].FullName;
			}
			return strings;
		}

		/// <summary>
		/// True as soon as any file with the current product's extension exists in the default
		/// folder.
		/// </summary>
		public bool LocalSaveGameExists() {
			String[] save = GetFileListViaType(ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);

			return save.Length > 0;
		}

		private void DecideSaveGameOnStart() {
			if (LoadFromSteam) {
				// The cloud file name is taken after the last backslash of LoadingSaveGamePath, so
				// that field must hold a Windows-style path or a bare name.
				CurrentSession = SteamCloudReadWrite.ReadSteamSavegame(LoadingSaveGamePath.Substring(LoadingSaveGamePath.LastIndexOf("\\") + 1));
			}
			else if (LocalSaveGameExists()) {
				String[] save = GetFileListViaType(ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);
				// The newest local save wins, because GetFileListViaType sorts by write time
				// descending.
				LoadingSaveGamePath = save[0];
				CurrentSession = LoadSessionFromFile();
			}
			// Falls back to an empty session when nothing was found or the file failed to
			// deserialize.
			if(CurrentSession == null) {
				CurrentSession = new SaveGame();
			}
		}

		/// <summary>
		/// Starts a replay of CurrentSession, or of customSession when one is given. Afterwards the
		/// flow system drives the load through the request and count methods below until
		/// CheckEndOfLoadingProcessRoutine clears UpdatingGameFromSaveGame.
		/// </summary>
		public void UpdateGame(SaveGame customSession = null) {
			if (customSession != null) {
				CurrentSession = customSession;
			}

			UpdatingGameFromSaveGame = true;

			Debug.Log("LOADING SAVEGAME HAS STARTED.");
			_loadingStartingTime = Time.time;

			if (CurrentSession == null) {
				Debug.LogError("Although there are existing savegames, SaveGameManager failed to load a savegame. (CurrentSession == null)");
				return;
			}
			//check if savegame has activated states (progress)
			//if yes, then load this progress
			ResetLoadingParameter();
			
			if (CurrentSession != null) {

				//gets all progress from the session and adds it to the conditionMetStates dictionary
				List<long> stateIds = CurrentSession.SessionStates.Keys.ToList();
				if (stateIds.Count > 0) {
					for (int i = 0; i < stateIds.Count; i++) {
						_conditionMetStates.Add(stateIds[i], false);
					}
				}
				else {
				// A session without any states has nothing to replay, so the loading flag is
				// cleared at once and the end-of-load routine is never needed.
				UpdatingGameFromSaveGame = false;
				}
			}
		}
		
		/// <summary>
		/// Reads the version stored for flowIndex and hands it to SaveGameChanges to reconcile the
		/// session with the current flow data; the index must be within LevelFlowVersionNumbers.
		/// </summary>
		public void AssertSaveGameCompatibility(int flowIndex) {
			if (CurrentSession != null) {
				int currentSaveGameFlowVersion = CurrentSession.LevelFlowVersionNumbers[flowIndex];

				SaveGameChanges.Instance.AssertSaveGameCompatibility(flowIndex, currentSaveGameFlowVersion, CurrentSession);
			}
			else {
				Debug.LogError("AssertSaveGameCompatibility: no session set. Aborting.");
			}
		}

		public void AddPositiveConditionStateToSession(FlowState state) {
			if(state != null) {
				// The first time a state is recorded, it is stored with IfElseOutcome -1 (outcome
				// not set yet), and its day's DayConditionMetCounts entry grows by one. Loading
				// compares these counts with _dayLoadingConditionMetCounts to detect the end of
				// each day.
				if (!CurrentSession.SessionStates.ContainsKey(state._objectId)) {
					CurrentSession.SessionStates.Add(state._objectId, new StateInfo() { IfElseOutcome = -1});
					CurrentSession.DayConditionMetCounts[FlowFSMController.GetInstance().CurrentFlowIndex]++;
				}
				else {
					Debug.LogErrorFormat("state {0}, {1} already solved in savegame",state,state.ObjectId);
				}

				// Autosaves only during live play: not while replaying a save, not while the flow
				// controller loads and not during the ending flow.
				if(!UpdatingGameFromSaveGame && SaveOnConditionMet && !FlowFSMController.GetInstance().IsLoading && !FlowFSMController.GetInstance().IsPlayingEndingFlow) {
					SaveSessionToFile();
				}
			}
		}

		/// <summary>
		/// Do not use this to check if a state was triggered. Use "RequestConditionMetStateFromSession()" instead.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool RequestExecutionFromSession(long id) {
			// Reports whether the id is in the session's ExecutedStates list; with no session it
			// is false.
			if(CurrentSession == null) {
				return false;
			}
			return CurrentSession.ExecutedStates.Contains(id);
		}

		/// <summary>
		/// Requests whether the condition of a state is triggered or not. Additionally, the state will be stored to know which ones to stop during loading period.
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public bool RequestConditionMetStateFromSession(FlowState state, bool performEndOfLoadingCheck = true) {
			// A saved state returns true and is marked as reached in _conditionMetStates. An
			// unknown one returns false and, on first sight, is logged in loadedStates as false.
			if (CurrentSession != null) {
				string stateName = state._stateName;
				if (_conditionMetStates.ContainsKey(state._objectId)) {
					_conditionMetStates[state._objectId] = true;

					if(state.ConditionsMet) {
						// The suffix keeps a separate debug entry for states that already report
						// their conditions as met when requested.
						stateName += " was false";
					}

					if (!loadedStates.ContainsKey(stateName)) {
						loadedStates.Add(stateName,true);
					}

					return true;
				}
				
				//is called later if the state is really not executed...
				if(!loadedStates.ContainsKey(stateName)) {
					loadedStates.Add(stateName, false);
				}	
			}

			return false;
		}

		/// <summary>
		/// Direct access to session state conditions of custom sessions for compatibility checks.
		/// Used in SaveGameChanges compatibility checks for Flowstates compatibility
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public static bool RequestConditionMetStateFromCustomSession(long stateId, SaveGame session) {
			// A static variant that takes the session explicitly, so compatibility checks can
			// query a session that is not loaded; a null session counts as not met.
			if (session == null) {
				return false;
			}
			return session.SessionStates.ContainsKey(stateId);
		}

		[ContextMenu("Print requested states from save game")]
		public void PrintRequestedStatesFromSaveGame(bool printOnlyFalseOnes = false) {
			List<string> stateNames = loadedStates.Keys.ToList();
			Debug.LogWarning("====== Following states have been requested from the savegame during loading: ======");
			for (int i = 0; i < stateNames.Count; i++) {
				String name = stateNames[i];
				if (!printOnlyFalseOnes) {
					Debug.LogWarning(name + "; conditionMet in savegame: " + loadedStates[name]);
				}
				else {
					if (!loadedStates[name]) {
						Debug.LogWarning(name + "; conditionMet in savegame: " + loadedStates[name]);
					}
				}
			}
			Debug.LogWarning("====== End of log ======");
		}

		[ContextMenu("Print not loaded states")]
		public void PrintNotLoadedStates() {
			// Once loading has ended, _conditionMetStates has been reset to all false by the
			// end-of-load routine, so listing it would be meaningless.
			if(!UpdatingGameFromSaveGame) {
				Debug.LogError("Loading seems to be finished. All states seem to have been loaded properly!");
				return;
			}
			
			if (_conditionMetStates != null) {
				Debug.LogError("====== Following states have not been executed yet: ======");
				foreach (KeyValuePair<long, bool> state in _conditionMetStates) {
					if (!state.Value) {
						Debug.LogError(state.Key);
					}
				}
				Debug.LogError("====== End of not executed states ======");
			}
		}

		/// <summary>
		/// Returns the fraction of saved states already reached, times 100 or 1. For example, 10 of
		/// 40 states reached gives 0.25, or 25 in percent. When no load is running it returns the
		/// full value, 100 or 1.
		/// </summary>
		public float GetCurrentLoadingProgress(bool inPercent) {
			int percent = (inPercent ? 100 : 1);
			
			if (UpdatingGameFromSaveGame && _conditionMetStates != null) {
				List<bool> states = _conditionMetStates.Values.ToList();
				float numberOfStates = states.Count;
				float numberOfFinishedStates = 0.0f;
				for (int i = 0; i < states.Count; i++) {
					if (states[i]) {
						numberOfFinishedStates += 1;
					}
				}
				float fraction = (numberOfFinishedStates / numberOfStates);

				return fraction * percent;
			}
			return percent;
		}

		/// <summary>
		/// Flags bookmark state as visited
		/// </summary>
		/// <param name="bookmarkID"></param>
		/// <param name="appType"></param>
		/// <param name="visitedState"></param>
		public void UpdateSessionBookmarkVisitedState(string bookmarkID, App.AppType appType, bool visitedState = true) {
			// Creates the bookmark entry if needed and always overwrites both its app type and its
			// visited flag.
			if (CurrentSession != null) {
				Dictionary<string, BookmarkInfo> _bookmarkProperties = CurrentSession.SessionBookmarks;

				BookmarkInfo _bookmarkInfoVar;
				if (_bookmarkProperties.TryGetValue(bookmarkID, out _bookmarkInfoVar)) {
					_bookmarkInfoVar.AppType = (int) appType;
					_bookmarkInfoVar.WasVisited = visitedState;
					_bookmarkProperties[bookmarkID] = _bookmarkInfoVar;
				}
				else {
					_bookmarkProperties.Add(bookmarkID, new BookmarkInfo() { AppType = (int)appType, WasVisited = visitedState });
				}
			}
		}

		public void AddVisitedHyperLinkIdToSession(string documentId) {
			var visitedLinks = CurrentSession.VisitedHyperLinkTargetIds;

			// The list acts as a set: each document id is stored once.
			if(!visitedLinks.Contains(documentId)) {
				visitedLinks.Add(documentId);
			}				
		}

		public void AddExecutedStateToSession(long id) {
			if (CurrentSession == null) {
				Debug.LogError("CurrentSession == null");
				return;
			}

			var executedStates = CurrentSession.ExecutedStates;
			// The id is appended only once. The list order is the order of first execution, and
			// GetNextExecutedStateId and RemoveNotLoadedStates depend on that order.
			if (executedStates != null) {
				if (!executedStates.Contains(id)) {
					executedStates.Add(id);
				}
			}
		}

		/// <summary>
		/// Flags every document in the current session as visited
		/// </summary>
		private void FlagSavedLinksAsVisited() {
			if (CurrentSession != null) {
				List<string> linkKeys = CurrentSession.VisitedHyperLinkTargetIds;

				// Both HyperLink calls run for each saved id: one recolours the link group and the
				// other marks every link to that id as visited.
				for (int i = 0; i < linkKeys.Count; i++) {
					HyperLink.UpdateColorOfLinkGroup(linkKeys[i]);
					HyperLink.FlagAllLinksOfIdVisited(linkKeys[i]);
				}
			}
		}

		/// <summary>
		/// Flags every bookmark as visited
		/// </summary>
		private void FlagSavedBookmarksAsVisited() {
			if(CurrentSession != null) {
				Reader reader = ApplicationManager.Reader;
				Listener listener = ApplicationManager.Listener;
				Insider insider = ApplicationManager.Insider;
				// Cast to the insider presenter type, because its
				// StopBookmarkNotificationAnimation is needed below.
				InsiderDocumentBookmarkPresenter insiderBookmarkPresenter = (InsiderDocumentBookmarkPresenter)insider.BookmarkPresenter;
				ChatBookmarkPresenter chatBookmarkPresenter = listener.ChatBookmarkPresenter;

				Dictionary<string, BookmarkInfo> _bookmarkProperties = CurrentSession.SessionBookmarks;
				List<string> bookmarkKeys = CurrentSession.GetAllVisitedBookmarks();

				for (int i = 0; i < bookmarkKeys.Count; i++) {
					var key = bookmarkKeys[i];

					// Reader bookmarks are only marked as seen, while Listener and Insider
					// bookmarks also stop their notification animation. Other app types fall
					// through to the link recolouring only.
					switch ((App.AppType)_bookmarkProperties[key].AppType) {
						case App.AppType.Reader:
							reader.MarkBookmarkAsSeen(key);
							break;
						case App.AppType.Listener:
							chatBookmarkPresenter.StopBookmarkNotificationAnimation(key);
							listener.MarkBookmarkAsSeen(key);
							break;
						case App.AppType.Insider:
							insider.MarkBookmarkAsSeen(key);
							insiderBookmarkPresenter.StopBookmarkNotificationAnimation(key);
							break;
					}

					HyperLink.UpdateColorOfLinkGroup(key, true);
				}
			}
		}

		/// <summary>
		/// Runs on this MonoBehaviour, so the routine stops if the object is disabled or destroyed.
		/// </summary>
		public void CheckEndOfLoadingProcess(bool skipLoadingEndedCheck = false) {
			StartCoroutine(CheckEndOfLoadingProcessRoutine(skipLoadingEndedCheck));
		}

		//by checking if days have been played to the end and if so then sending out an not best notification
		//if player has spare bookmarks in his session, RestoreSaveData won't be triggered and no notification gets lost this way
		private void CheckTransitionToNextDay() {

			// With N flows, N−1 transitions means the replay has reached the last day. For
			// example, with 5 flows, 4 transitions set _allBuildDaysFullyPlayed and stop further
			// overlays.
			if (_timesTransitionedToNextDay >= FlowFSMController.GetInstance().Flows.Count - 1) {
				_allBuildDaysFullyPlayed = true;
				return;//don't do anything, as player is on the last day and last days don't send out a not best notification
			}
			// Never starts more transitions than the session itself progressed. For example, a
			// session whose last flow index is 2 allows at most 2 overlays.
			if (_timesTransitionedToNextDay >= CurrentSession.GetLastFlowIndex()) {
				return;
			}

			// A day counts as finished when its replayed condition count equals the saved count
			// for that day; only then is the next-day overlay started.
			if (_dayLoadingConditionMetCounts[FlowFSMController.GetInstance().CurrentFlowIndex] == CurrentSession.DayConditionMetCounts[FlowFSMController.GetInstance().CurrentFlowIndex]) {
				_timesTransitionedToNextDay++;

				ApplicationManager.LogoutTool.StartOverlayTransitionToNextDay(true);
			}
		}

		/// <summary>
		/// Finishes the load in a fixed order. It restores session-derived UI state, waits a
		/// second, clears the loading flag, ticks every FSM, waits one tick and then restores chunk
		/// flags. It reports the elapsed time and finally resets the request map.
		/// </summary>
		private IEnumerator CheckEndOfLoadingProcessRoutine(bool skipLoadingEndedCheck = false) {
			if (_endingLoadProcess) {
				yield break;
			}

			if (CurrentSession != null) {
				if (!skipLoadingEndedCheck) { //skip only if a flow ended and my state has not been finished yet. But the first condition still needs to be true
					// Returns early while any day's replayed count still differs from its saved
					// count. The routine then runs again on the next
					// IncreaseLoadingConditionMetCount call.
					for (int i = 0; i < FlowFSMController.GetInstance().Flows.Count; i++) {
						if(_dayLoadingConditionMetCounts[i] != CurrentSession.DayConditionMetCounts[i]) {
							yield break;
						}
					}
				}

				int currentFlow = FlowFSMController.GetInstance().CurrentFlowIndex;
				int lastDayIndex = ProductManager.CurrentProduct.GamedayCount-1;
				bool isLastDay = currentFlow == lastDayIndex;
				bool savegameMoreDaysThanBuild;
				if(isLastDay) {
					savegameMoreDaysThanBuild = false;
				}
				else {
					// The save is ahead of the build when the day after the current flow already
					// has saved conditions. For example, if the current flow is 2 and
					// DayConditionMetCounts[3] is 7, this is true. In that case the bookmark and
					// chunk restore steps below are skipped.
					savegameMoreDaysThanBuild = CurrentSession.DayConditionMetCounts[currentFlow + 1] > 0;
					Debug.LogWarning("Does savegame have more days played than there are in the build: " + savegameMoreDaysThanBuild);
				}

				// Set before the first yield, so calls arriving during the waits below leave at
				// the top.
				_endingLoadProcess = true;
				if (!CurrentSession.TickerIsActive) {
					ApplicationManager.TickerTool.HideTicker();
				}
				if (CurrentSession.DebriefingIsOpened || (_allBuildDaysFullyPlayed && savegameMoreDaysThanBuild)) {
					ApplicationManager.LogoutTool.OpenDebriefingWindow(); //OpenDebriefingWindow usually is in play "Start" of an ending node, but when loading, these states will never be executed, so do it here.
					if (_allBuildDaysFullyPlayed && savegameMoreDaysThanBuild) {
						Debug.LogWarning("Opening debriefing, because we played all available days in the build to the end because we loaded a savegame which has played even later days.");
					}
				}

				// Rewind cleanup must run before the bookmarks are restored, so the bookmarks
				// removed past the rewind day are not added back.
				if (!savegameMoreDaysThanBuild) {
					PerformLoadingRewindedSavegameMeasures();

					RestoreBookmarksFoundDuringGame();
					FlagSavedLinksAsVisited();
					FlagSavedBookmarksAsVisited();
					ApplicationManager.Insider.UpdateBookmarksAfterRestoringFromSaves();
					ApplicationManager.Reader.BookmarkPresenter.SortOnlinePresencesViaList(CurrentSession.GetAllBookmarksByAppType(App.AppType.Reader));
					ApplicationManager.Insider.BookmarkPresenter.SortOnlinePresencesViaList(CurrentSession.GetAllBookmarksByAppType(App.AppType.Insider));
				}

				yield return new WaitForSeconds(1.0f); //time is needed to make sure debriefing window stuff has happened

				// Cleared before TickAllFSMs, so that tick and every later one run as live play
				// and may autosave again.
				UpdatingGameFromSaveGame = false;

				FlowFSMController.GetInstance().TickAllFSMs(); //if this is done after MarkAllChunksFromSessionDiscoveredInsertedAndIgnored, there are a lot of chunks that were not tested correctly, so this is done first here.

				// One tick interval plus a 0.1-second margin gives the FSMs time to create the
				// chunks that the marking coroutine then looks up.
				float delay = FlowFSMController.GetInstance().TimeBetweenTicks + 0.1f; //one tick needed to pick up the chunks
				if (!savegameMoreDaysThanBuild) {
					yield return StartCoroutine(MarkAllChunksFromSessionDiscoveredInsertedAndIgnored(delay));
					FlowFSMController.GetInstance().DisableAllChunksFromOldDays();
				}
				
				if (!CurrentSession.DebriefingIsOpened && !EndOfGameAnimation.AnimationIsRunning) {
					AtmoController.GetInstance().PlayLatestExecutedAtmoWhileLoading();
				}

				Debug.LogFormat("LOADING SAVEGAME HAS ENDED after {0} seconds!", Time.time - _loadingStartingTime);


				List<long> stateKeys = _conditionMetStates.Keys.ToList(); //To set all values in the dictionary to false (as they're not null anymore)
				for (int i = 0; i < stateKeys.Count; i++) {
					_conditionMetStates[stateKeys[i]] = false;
				}
			}
		}

		/// <summary>
		/// Applies the bookmark trimming that RewindSavegame deferred. It runs here because it
		/// needs the document tables of Cosmos, and it clears the flag so only the next load is
		/// affected.
		/// </summary>
		public void PerformLoadingRewindedSavegameMeasures() {
			SaveGame session = CurrentSession;
			if (_loadingRewindedSavegame) {
				RemoveWebsiteBookmarksBeyondDay(session, _rewindSavegameToDay);
				RemoveInsiderDocumentBookmarksBeyondDay(session, _rewindSavegameToDay);
			}

			_loadingRewindedSavegame = false;
		}

		/// <summary>
		/// Returns a path for storing a portrait for a profile with the id 'profileNumber'
		/// </summary>
		/// <param name="profileNumber"></param>
		/// <returns></returns>
		public static string GetCustomPortaitUniquePath(int profileNumber) {
			// Appends the profile number to the save folder path and lets FileImportTools make the
			// name unique.
			String uniqueFilePath = SaveGameManager.GetDefaultLocalSavegamePath().FullName + profileNumber.ToString();
			return FileImportTools.UniqueFileName(uniqueFilePath);
		}

		public void AddIfElseOutcomeToSession(long stateId, ushort outcome) {
			if (CurrentSession != null) {
				Dictionary<long, StateInfo> _stateProperties = CurrentSession.SessionStates;

				StateInfo _stateInfoVar;
				if (_stateProperties.TryGetValue(stateId, out _stateInfoVar)) {
					_stateInfoVar.IfElseOutcome = outcome;
					_stateProperties[stateId] = _stateInfoVar;
				}
				else if (FlowFSMController.GetInstance().GetCurrentFlowOptions()._fastForwardMode) { //virtual chunks are created, but we don't know if the player discovered them yet, so add them to the session
					_stateProperties.Add(stateId, new StateInfo() { IfElseOutcome = outcome });
				}
				else {
					Debug.LogError("Tried to add an if else outcome to a session state but the sate did not exist!");
				}

				if (!UpdatingGameFromSaveGame && SaveOnConditionMet && !FlowFSMController.GetInstance().IsLoading && !FlowFSMController.GetInstance().IsPlayingEndingFlow) {
					Debug.Log("Saving session to file, because a if-else outcome has to be saved, outcome: " + outcome);
					SaveSessionToFile();
				}
			}
		}

		/// <summary>
		/// Stores or overwrites the count. The autosave here does not check SaveOnConditionMet,
		/// unlike the two condition-recording methods.
		/// </summary>
		public void AddWaitingStateCountToSession(long stateId, int count) {
			if (CurrentSession != null) {
				Debug.Log("AddWaitingStateCountToSession with count: " + count);
				var waitingStateCount = CurrentSession.WaitingStateCounts;

				if (waitingStateCount.ContainsKey(stateId)) {
					waitingStateCount[stateId] = count;
				}
				else {
					waitingStateCount.Add(stateId, count);
				}
	
				if (!UpdatingGameFromSaveGame && !FlowFSMController.GetInstance().IsLoading && !FlowFSMController.GetInstance().IsPlayingEndingFlow) {
					Debug.Log("Saving session to file, because a waiting state count has to be saved, count: " + count);
					SaveSessionToFile();
				}
			}
		}

		/// <summary>
		/// Returns -1 when there is no session or no saved count.
		/// </summary>
		public int RequestWaitingStateCount(long waitingStateId) {
			if (CurrentSession != null && CurrentSession.WaitingStateCounts.ContainsKey(waitingStateId)) {
				return CurrentSession.WaitingStateCounts[waitingStateId];
			}

			Debug.LogWarningFormat("Requested WaitingStateCount (id: {0}) is not saved in the currently loaded session! This can happen in old savegames.", waitingStateId);
			return -1; //don't throw error
		}



		public ushort RequestIfElseOutcomeFromSession(long stateId) {
			StateInfo _stateInfoVar;
			// A missing key leaves the out variable at its default value, so -1 is set explicitly
			// to take the same logged path as a state whose outcome was never recorded. The -1
			// sentinel is then cast to ushort like any other outcome.
			if (!CurrentSession.SessionStates.TryGetValue(stateId, out _stateInfoVar)) {
				_stateInfoVar.IfElseOutcome = -1;
			}

			if (_stateInfoVar.IfElseOutcome == -1) {
				Debug.LogErrorFormat("Requested IfElseState '{0}' is not saved in the currently loaded session!", stateId);
			}

			return (ushort)_stateInfoVar.IfElseOutcome;
		}

		/// <summary>
		/// Re-adds the bookmarks that were found during play. Reader bookmarks are added without
		/// notifications, and Insider documents use the normal AddBookmark call.
		/// </summary>
		private void RestoreBookmarksFoundDuringGame() {
			Reader reader = ApplicationManager.Reader;
			Insider insider = ApplicationManager.Insider;
			List<string> webBookmarkIds = CurrentSession.GetAllBookmarksFoundDuringSessionByAppType(App.AppType.Reader); //we've saved all bookmarks by type so we can access right away

			for (int i = 0; i < webBookmarkIds.Count; i++) {
				reader.AddBookmarkWithoutNotifications(webBookmarkIds[i]);
			}

			webBookmarkIds = CurrentSession.GetAllBookmarksFoundDuringSessionByAppType(App.AppType.Insider);
			for (int i = 0; i < webBookmarkIds.Count; i++) {
				insider.AddBookmark(webBookmarkIds[i]);
			}
		}

		/// <summary>
		/// Marks the bookmark as found and visited, and records only the first day it was found;
		/// GetBookmarkUnlockDay uses that day when a rewind trims bookmarks.
		/// </summary>
		public void AddBookmarkFoundDuringGameToSaveGame(string id, App.AppType type) {
			if (CurrentSession != null) {
				Dictionary<string, BookmarkInfo> _bookmarkProperties = CurrentSession.SessionBookmarks;

				BookmarkInfo _bookmarkInfoVar;
				if (_bookmarkProperties.TryGetValue(id, out _bookmarkInfoVar)) {
					_bookmarkInfoVar.FoundDuringSession = true;
					_bookmarkInfoVar.AppType = (int)type;
					_bookmarkInfoVar.WasVisited = true;
					_bookmarkProperties[id] = _bookmarkInfoVar;
				}
				else {
					_bookmarkProperties.Add(id, new BookmarkInfo() { AppType = (int)type, FoundDuringSession = true, WasVisited = true });
				}

				if (!CurrentSession.SessionBookmarksFoundAtDay.ContainsKey(id)) {
					int currentDay = FlowFSMController.GetInstance().CurrentFlowIndex;
					CurrentSession.SessionBookmarksFoundAtDay.Add(id, currentDay);
				}
			}
		}

		/// <summary>
		/// Replays the session's chunk flags onto the live chunks after the delay. Only chunks
		/// whose UI is unlocked are touched, and ids that Cosmos does not know are skipped.
		/// </summary>
		private IEnumerator MarkAllChunksFromSessionDiscoveredInsertedAndIgnored(float delay) {
			yield return new WaitForSeconds(delay); //needed for TickFSMs
			Cosmos cosmos = Cosmos.GetInstance();
			Dictionary<string, ChunkInfo> _chunkProperties = CurrentSession.SessionChunks;
			List<string> chunkIds = _chunkProperties.Keys.ToList();
			for (int i = 0; i < chunkIds.Count; i++) {
				String chunkID = chunkIds[i];
				ChunkInfo _chunkInfoVar = _chunkProperties[chunkID];
				List<DataChunk> chunks = cosmos.GetDataChunks(chunkID);

				if(chunks != null) {
					// The discovered flags are set for every chunk of the id before the submit and
					// ignore pass runs in the loop below.
					for (int j = 0; j < chunks.Count; j++) {
						DataChunk chunk = chunks[j];
						if(chunk != null && chunk._chunkUIUnlocked && _chunkInfoVar.WasDiscovered) {
							chunk.FlagChunkAsDiscovered(true);
						}
					}
					
					for (int j = 0; j < chunks.Count; j++) {
						DataChunk chunk = chunks[j];

						if (chunk != null && chunk._chunkUIUnlocked) {
							if (_chunkInfoVar.WasSubmitted) {
								cosmos.MarkChunksInserted(chunk, chunkID, false);//this is done, so that a conflicting chunk will be sorted and sent to the player if the old chunk was submitted previously
								chunk.WasSubmitted = true; //flag chunk as submitted
								cosmos.SetReplacedChunksInactive(chunk); //set pink replaced chunks' interactability inactive to avoid not being able to get the donwload button text color back to original
								cosmos.MarkConflictingChunksInserted(chunk); //make sure that new chunks will be sent to the player, if the old chunk was submitted already. This can happen if the player submitted the old chunk itself
																			 //but also if the old chunk just got submitted automatically with an if-else state
								chunk.HasExpired = false; //HasExpired is now saved, but data from old saves won't have the variable set
							}

							// The call toggles the state, so it only runs when the session says
							// ignored and the chunk is not, which keeps a second run from flipping
							// it back.
							if (_chunkInfoVar.IsIgnored && !chunk.IsIgnored) {
								cosmos.ToggleIgnoreChunks(chunk, chunkID);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Loads the file at LoadingSaveGamePath, converts the session to bytes and writes them as
		/// Base64 text, optionally compressed, beside the original. For example, "…\profile1" plus
		/// the extension becomes "…\profile1.txt". The bytes are only Base64-encoded here; nothing
		/// else is applied despite the variable names.
		/// </summary>
		public void ExportSaveGameToTextFile(bool compressed) {
			SaveGame save = LoadSessionFromFile();

			save.OnBeforeSerialize();
			var dataBytes = PlayFabCloudReadWrite.ObjectToByteArray(save); //convert to bytes
			if (dataBytes != null) {
				byte[] encryptedBytes = dataBytes;
				string encryptedText = Convert.ToBase64String(encryptedBytes);

				if (compressed) { //compress if true
					encryptedText = CompressString(encryptedText);
				}
				System.IO.File.WriteAllText(LoadingSaveGamePath.Remove(LoadingSaveGamePath.LastIndexOf(".")) + ".txt", encryptedText);
				Debug.Log("Savegame \"" + LoadingSaveGamePath.Substring(LoadingSaveGamePath.LastIndexOf("\\") + 1) + "\" (.txt) successfully exported!");
			}
		}


		/// <summary>
		/// The output layout is a 4-byte length of the UTF-8 input, in BitConverter's machine byte
		/// order, followed by the gzip stream, with the whole buffer Base64-encoded. For "abc" the
		/// prefix is 03 00 00 00 on a little-endian machine, followed by the compressed bytes.
		/// DecompressString reads the same layout.
		/// </summary>
		public static string CompressString(string text) {
			byte[] buffer = Encoding.UTF8.GetBytes(text);
			var memoryStream = new MemoryStream();
			// The last argument keeps memoryStream open after the gzip stream is disposed; the
			// dispose flushes the final compressed block, so the data can then be read back from
			// position 0.
			using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true)) {
				gZipStream.Write(buffer, 0, buffer.Length);
			}

			memoryStream.Position = 0;

			var compressedData = new byte[memoryStream.Length];
			memoryStream.Read(compressedData, 0, compressedData.Length);

			var gZipBuffer = new byte[compressedData.Length + 4];
			Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
			Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
			return Convert.ToBase64String(gZipBuffer);
		}

		public static string DecompressString(string compressedText) {
			
			byte[] gZipBuffer = Convert.FromBase64String(compressedText);
			using (var memoryStream = new MemoryStream()) {
				// The prefix gives the exact size of the uncompressed buffer, so ReadExactly can
				// fill it in one call.
				int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
				memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

				var buffer = new byte[dataLength];

				memoryStream.Position = 0;
				using (var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Decompress)) {
					gZipStream.ReadExactly(buffer, 0, buffer.Length);
				}

				return Encoding.UTF8.GetString(buffer);
			}
		}
		
		/// <summary>
		/// Writes the file at LoadingSaveGamePath as JSON with the same base name and a .json
		/// extension.
		/// </summary>
		public void ExportSaveGameToJson() {
			SaveGame save = LoadSessionFromFile();
			string json = JsonUtility.ToJson(save);
			System.IO.File.WriteAllText(LoadingSaveGamePath.Remove(LoadingSaveGamePath.LastIndexOf(".")) + ".json", json);
			Debug.Log("Savegame \"" + LoadingSaveGamePath.Substring(LoadingSaveGamePath.LastIndexOf("\\") + 1) + "\" (.json) successfully exported!");
		}

		public void ImportJsonToSaveGame(string JSONPath) {
			
			SaveGame save = LoadJSONSaveGameFromFile(JSONPath);
			// The binary output sits beside the JSON file with "JSON" appended to its base name.
			// For example, "…\save.json" becomes "…\saveJSON" plus the product extension.
			string path = JSONPath.Remove(JSONPath.LastIndexOf(".")) + "JSON" + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION;

			Stream stream = File.Open(path, FileMode.Create);
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new VersionDeserializationBinder();

			try {
				save.OnBeforeSerialize();

				formatter.Serialize(stream, save);
			}
			finally {
				stream.Close();
			}

			Debug.Log("JSON file successfully imported to \"" + path.Substring(path.LastIndexOf("\\") + 1) + "\"!");
		}

		/// <summary>
		/// Creates the chunk entry if needed and marks it discovered; the end-of-load chunk pass
		/// reads this flag.
		/// </summary>
		public void AddDiscoveredChunkToSessionChunks(string id) {
			Dictionary<string, ChunkInfo> _chunkProperties = CurrentSession.SessionChunks;

			ChunkInfo _chunkInfoVar;
			if (_chunkProperties.TryGetValue(id, out _chunkInfoVar)) {
				_chunkInfoVar.WasDiscovered = true;
				_chunkProperties[id] = _chunkInfoVar;
			}
			else {
				_chunkProperties.Add(id, new ChunkInfo() { WasDiscovered = true });
			}
		}

		/// <summary>
		/// Deletes every file in the default folder that matches either search pattern; subfolders
		/// are not searched.
		/// </summary>
		public void DeleteAllSavegamesAndJSONs() {
			String[] save = GetFileListViaType(ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);
			String[] json = GetFileListViaType("*.json");

			for (int i = 0; i < save.Length; i++) {
				File.Delete(save[i]);
			}
			for (int i = 0; i < json.Length; i++) {
				File.Delete(json[i]);
			}
		}

		/// <summary>
		/// Stores ignoreState as given, so an earlier ignore can be undone;
		/// MarkAllChunksFromSessionDiscoveredInsertedAndIgnored applies only the ignored case.
		/// </summary>
		public void FlagChunkAsIgnored(string id, bool ignoreState) {
			Dictionary<string, ChunkInfo> _chunkProperties = CurrentSession.SessionChunks;

			ChunkInfo _chunkInfoVar;
			if (_chunkProperties.TryGetValue(id, out _chunkInfoVar)) {
				_chunkInfoVar.IsIgnored = ignoreState;
				_chunkProperties[id] = _chunkInfoVar;
			}
			else {
				_chunkProperties.Add(id, new ChunkInfo() { IsIgnored = ignoreState});
			}
		}

		/// <summary>
		/// Only updates the session; the value reaches disk with the next SaveSessionToFile.
		/// </summary>
		public void SaveTickerState(bool state) {
			CurrentSession.TickerIsActive = state;
		}

		public List<SaveGame> GetAllSaveGamesWithPath() {
			return GetAllSaveGamesWithPath(ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);
		}

		public List<SaveGame> GetAllSaveGamesWithPath(ProductManager.ProductOptions product) {
			return GetAllSaveGamesWithPath(product.SAVEGAME_ABBREVIATION);
		}

		/// <summary>
		/// Finds the "profile" files, sorts them by path so profile1 comes before profile2, and
		/// loads each one. Unreadable files are dropped. LoadingSaveGamePath is left pointing at
		/// the last file tried.
		/// </summary>
		private List<SaveGame> GetAllSaveGamesWithPath(string savegameExtension) {
			string[] gamePaths = GetFileListViaType(SAVEGAME_DEFAULT_NAME + "*" + savegameExtension);
			List<SaveGame> _saveGames = new List<SaveGame>();

			List<string> paths = gamePaths.ToList();
			paths.Sort();

			for (int i = 0; i < paths.Count; i++) {
				LoadingSaveGamePath = paths[i];
				SaveGame save = LoadSessionFromFile();
				if (save != null) { 
					_saveGames.Add(save);
				}
			}
			return _saveGames;
		}

		public void SaveDebriefingOpenedState(bool isOpen) {
			CurrentSession.DebriefingIsOpened = isOpen;
		}

		/// <summary>
		/// Checks profile4 down to profile1 and deletes only the first one that exists. For
		/// example, if profile1 and profile3 exist, only profile3 is deleted.
		/// </summary>
		public void DeleteLastExistingLocalSaveGame() {
			for (int i = 4; i > 0; i--) { //last profile first
				String name = SAVEGAME_DEFAULT_NAME + i;
				if (File.Exists(GetDefaultLocalSavegamePath().FullName + name + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION)) {
					DeleteLocalSaveGame(name);
					return;
				}
			}
		}

		/// <summary>
		/// The cloud copies are renumbered by position in the sorted list. For example, local
		/// profile1 and profile3 become cloud profile1 and profile2.
		/// </summary>
		public void CopyAllLocalProfilesToSteamCloud() {
			List<SaveGame> savegames = GetAllSaveGamesWithPath();
			int count = savegames.Count;
			for(int i = 0; i < count; i++) {
				SteamCloudReadWrite.WriteSessionToSteamFolder(savegames[i], SAVEGAME_DEFAULT_NAME + (i+1) + ProductManager.CurrentProduct.SAVEGAME_ABBREVIATION);
			}
			Debug.LogFormat("Successfully copied {0} profiles to the cloud!",count);
		}

		/// <summary>
		/// Checks only whether the id has a bookmark entry, not its WasVisited flag.
		/// </summary>
		public bool WasLinkVisited(string id) {
			if (CurrentSession == null) {
				return false;
			}

			return CurrentSession.SessionBookmarks.ContainsKey(id);
		}

		public void IncreaseLoadingExecutedStateCount() {
			_executedStateCount++;
		}

		/// <summary>
		/// Each replayed condition counts toward the current day, then may start the next-day
		/// overlay and may finish the load.
		/// </summary>
		public void IncreaseLoadingConditionMetCount() {
			_dayLoadingConditionMetCounts[FlowFSMController.GetInstance().CurrentFlowIndex]++;
			CheckTransitionToNextDay();
			CheckEndOfLoadingProcess();
		}

		/// <summary>
		/// Returns the executed state at the loading cursor, or -1 once the cursor has passed the
		/// end of the list.
		/// </summary>
		public long GetNextExecutedStateId() {
			if(_executedStateCount < CurrentSession.ExecutedStates.Count) { 
				return CurrentSession.ExecutedStates[_executedStateCount];
			}
			return -1;
		}

		public void SaveFlowVersionNumber(int flowIndex, int flowVersion) {
			// An earlier non-zero version is reported but still overwritten.
			if (CurrentSession.LevelFlowVersionNumbers[flowIndex] != 0) {
				Debug.LogError("SaveGameManager.SaveFlowVersionNumber: you are trying to overwrite a already set version number.");
			}
			CurrentSession.LevelFlowVersionNumbers[flowIndex] = flowVersion;

			Debug.LogWarning("SaveGameManager: Setting the version number of the flow with index " + flowIndex + " to the version number: " + flowVersion);
		}

		/// <summary>
		/// Returns true if loaded savegame is meant to be played with the demo.
		/// </summary>
		/// <returns></returns>
		public bool IsDemoSaveGame() {
			if (CurrentSession == null) {
				return false;
			}
			// Compares the session's stored app id with the demo's app id.
			return CurrentSession.AppID == SteamManager.APP_ID_DEMO;
		}

		public string GetProfilePlayerName() {
			if(CurrentSession == null) {
				return string.Empty;
			}

			return CurrentSession.PlayerName;
		}

		/// <summary>
		/// Trims a session so play restarts at rewindToDay and then force-saves it, even when
		/// DontSaveGame is set. A null session is loaded from LoadingSaveGamePath first. The ref
		/// parameter hands the caller the replacement session created for day 0.
		/// </summary>
		public void RewindSavegame(int rewindToDay, ref SaveGame session) {
			Debug.Log("Rewinding savegame to start with day " + rewindToDay);
			if(session == null) {
				session = LoadSessionFromFile();
			}

			// Day 0 means a new game, so only the player's name and portrait survive, and the new
			// session also becomes CurrentSession.
			if (rewindToDay == 0) {
				//new save
				int portrait = session.PlayerPortrait;
				String name = session.PlayerName;
				String customPortraitFilename = session.CustomPortaitFileName;
				CurrentSession = new SaveGame();
				session = CurrentSession;
				session.PlayerPortrait = portrait;
				session.CustomPortaitFileName = customPortraitFilename;
				session.PlayerName = name;
			}
			else {
				// For later days, per-day counts, states and chunks from rewindToDay onward are
				// removed, and waiting counts are cleared. The debriefing window is marked open
				// and the ticker hidden. Bookmark removal is deferred to the next load's end
				// through the two rewind fields.
				RemoveConditionMetCountsBeyondDay(session, rewindToDay);
				RemoveNotLoadedStates(session, rewindToDay);
				RemoveChunksBeyondDay(session, rewindToDay);
				session.WaitingStateCounts.Clear();
				session.DebriefingIsOpened = true;
				session.TickerIsActive = false;
				_loadingRewindedSavegame = true;
				_rewindSavegameToDay = rewindToDay;
			}

			#pragma warning disable 162
				SaveSessionToFile(false, session, true);
			#pragma warning restore 162
		}

		/// <summary>
		/// Finds the earliest position in ExecutedStates of any starting node of the target day and
		/// drops everything from there, removing those ids from SessionStates as well. For example,
		/// with [a,b,c,d,e] and the day's first starting node at index 3, d and e are removed (2
		/// states).
		/// </summary>
		private void RemoveNotLoadedStates(SaveGame session, int dayToStartWith) {
			FlowStateCollectionObject collectionObject = FlowData.GetFlowStateCollectionObject(dayToStartWith);
			if(collectionObject == null) {
				Debug.LogError("RemoveNotLoadedStates: couldn't remove states because no such starting node object was found.");
				return;
			}

			int firstFoundIndex = int.MaxValue;
			for (int i = 0; i < collectionObject._startingNodes.Count; i++) {
				int foundIndex = session.ExecutedStates.IndexOf(collectionObject._startingNodes[i]._objectId);
				if (foundIndex != -1) {
					firstFoundIndex = Mathf.Min(firstFoundIndex, foundIndex);
				}
			}

			int executedStateCount  = session.ExecutedStates.Count;

			// If no starting node was executed, firstFoundIndex stays int.MaxValue and the session
			// is left untouched apart from the error log.
			if (firstFoundIndex < executedStateCount) {
				for (int i = firstFoundIndex; i < executedStateCount; i++) {
					if (!session.SessionStates.Remove(session.ExecutedStates[i])) {
						Debug.LogErrorFormat("Couldn't remove a state with key {0} from SessionStates, which was executed",session.ExecutedStates[i]);
					}
				}
				session.ExecutedStates.RemoveRange(firstFoundIndex, executedStateCount - firstFoundIndex);
				Debug.LogWarningFormat("RemoveNotLoadedStates: removed {0} states",executedStateCount - firstFoundIndex);
			}
			else {
				Debug.LogError("RemoveNotLoadedStates: couldn't remove states because no index of next days' starting nodes was found.");
			}
		}

		/// <summary>
		/// Removes every chunk imported for the days from rewindToDay up to the last product day;
		/// ids that are not in the session are only logged.
		/// </summary>
		private void RemoveChunksBeyondDay(SaveGame session, int rewindToDay) {
			NewDataChunkState[] chunkStates;
			for(int i = rewindToDay; i < ProductManager.CurrentProduct.GamedayCount; i++) {
				chunkStates = FlowData.GetAllImportedChunkStates(i);
				if(chunkStates != null) {
					for(int j = 0; j < chunkStates.Length; j++) {
						if (!session.SessionChunks.Remove(chunkStates[j].ChunkId)) {
							Debug.LogWarningFormat("RemoveChunksBeyondDay: Couldn't remove chunk with id '{0}' from the SessionChunks",chunkStates[j]);
						}
						else {
							Debug.LogFormat("RemoveChunksBeyondDay: Chunk removed: '{0}'",chunkStates[j]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Zeroes the counts of the removed days. For example, with 5 days and rewindToDay 2,
		/// indices 2, 3 and 4 become 0, so a reload expects no conditions there.
		/// </summary>
		private void RemoveConditionMetCountsBeyondDay(SaveGame session, int rewindToDay) {
			for (int i = rewindToDay; i < ProductManager.CurrentProduct.GamedayCount; i++) {
				session.DayConditionMetCounts[i] = 0;
			}
		}

		/// <summary>
		/// Prefers the day the bookmark was actually found in this session and falls back to the
		/// document's ReachableAtDay.
		/// </summary>
		private int GetBookmarkUnlockDay(SaveGame session, Document document) {
			if(session.SessionBookmarksFoundAtDay.ContainsKey(document._id)) {
				return session.SessionBookmarksFoundAtDay[document._id];
			}
			return document.ReachableAtDay;
		}

		private void RemoveWebsiteBookmarksBeyondDay(SaveGame session, int rewindToDay) {
			var documents = Cosmos.GetInstance()._documentsEng.Values.ToArray();
			for (int i = 0; i < documents.Length; i++) {
				if(documents[i] != null) {
					int bookmarkUnlockDay = GetBookmarkUnlockDay(session, documents[i]);

					// Bookmarks unlocked on the rewind day or later are removed. Website bookmarks
					// also lose their visited-link entry, while insider documents below only lose
					// the bookmark.
					if (bookmarkUnlockDay >= rewindToDay) {
						Debug.Log("Removing from savegame bookmark: " + documents[i]._id);
						session.SessionBookmarks.Remove(documents[i]._id);
						session.VisitedHyperLinkTargetIds.Remove(documents[i]._id);
					}
				}
			}
		}

		private void RemoveInsiderDocumentBookmarksBeyondDay(SaveGame session, int rewindToDay) {
			var insiderDocuments = Cosmos.GetInstance()._insiderDocumentsEng.Values.ToArray();
			for (int i = 0; i < insiderDocuments.Length; i++) {
				if (insiderDocuments[i] != null) {
					int bookmarkUnlockDay = GetBookmarkUnlockDay(session, insiderDocuments[i]);

					if (bookmarkUnlockDay >= rewindToDay) {
						session.SessionBookmarks.Remove(insiderDocuments[i]._id);
					}
				}
			}
		}

		public Sprite GetPortrait() {
			return GetPortrait(CurrentSession);
		}

		/// <summary>
		/// A static overload so menus can show portraits of sessions that are not loaded.
		/// </summary>
		public static Sprite GetPortrait(SaveGame savegame) {
			if(SaveGameManager.HasCustomPortrait(savegame)) {
				return TextureTools.LoadPNG(savegame.CustomPortaitFileName);
			}

			return UIProfilePortraitSelection.GetProfilePortraitById(savegame.PlayerPortrait);
		}

		public static bool HasCustomPortrait(SaveGame savegame) {
			// A custom portrait is used only when the portrait id is -1 and a file name is stored.
			return savegame.PlayerPortrait == -1 && !string.IsNullOrEmpty(savegame.CustomPortaitFileName);
		}

		/// <summary>
		/// Without Steam, a completed save also writes the PlayerPrefs flag, so the result stays
		/// true later even if those saves are deleted.
		/// </summary>
		public static bool HasStoryCompletedOnce() {
			bool completed = false;
			if (SteamManager.Initialized) {
				completed = HasFinishedOrwellAchievement() || HasCompletedStorySavegame();
			}
			else {
				bool completedStorySavegame = HasCompletedStorySavegame();
				if (completedStorySavegame) {
					SetStoryCompletionInData();
				}
				completed = completedStorySavegame || HasStoryCompletionInData();
			}
			return completed;
		}

		public static void SetStoryCompletionInData() {
			PlayerPrefs.SetInt(ProductManager.CurrentProduct.StoryCompletedPlayerPrefsKey, 1);
		}

		public static bool HasStoryCompletionInData() {
			return PlayerPrefs.GetInt(ProductManager.CurrentProduct.StoryCompletedPlayerPrefsKey) == 1;
		}

		private static bool HasFinishedOrwellAchievement() {
			return SteamStatsAndAchievements.Instance.IsAchievementAccomplished(SteamStatsAndAchievements.Achievement.ACH_DAY5_COMPLETE);
		}

		/// <summary>
		/// Checks cloud profiles first and falls back to the local profiles when none come back. A
		/// save counts as completed when its SessionStates contains the product's last game state.
		/// The local fallback goes through Instance, so it also moves LoadingSaveGamePath.
		/// </summary>
		private static bool HasCompletedStorySavegame() {
			var savegames = SteamCloudReadWrite.GetAllProfileSaveGames();
			if (savegames == null || savegames.Count == 0) {
				savegames = Instance.GetAllSaveGamesWithPath();
			}
			if (savegames == null) {
				return false;
			}

			var lastState = ProductManager.CurrentProduct.LastGameState;
			for (int i = 0; i < savegames.Count; i++) {
				if (savegames[i].SessionStates.ContainsKey(lastState)) {
					return true;
				}
			}

			return false;
		}
	}
}
