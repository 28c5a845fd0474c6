/*
 * Exercises the save manager's session record against a flow of one day that holds one state with
 * no conditions met. The constructor builds the manager and a flow controller carrying that day,
 * then runs one frame so the day starts and its state is recorded as executed. The test drives the
 * manager's session calls and checks both the live session object and the save game read back from
 * disk through Saved.
 */
using System.IO;
using System.Linq;
using Orwell.Applications;
using Orwell.Saving;
using UnityEngine;
using Xunit;
using static FlowBuilder;

public class SessionTests : EngineTest
{
    private readonly string _saves;
    private readonly SaveGameManager _manager;
    private readonly TestState _state;

    public SessionTests()
    {
        // The base constructor runs first and points HOME at a fresh temporary folder, so this
        // path resolves beneath the test's own folder.
        _saves = SaveGameManager.GetDefaultLocalSavegamePath().FullName;
        _manager = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        // With this set, the save file first appears after AddPositiveConditionStateToSession,
        // which the asserts before and after that call rely on.
        _manager.SaveOnConditionMet = true;
        _manager.SavingSaveGameName = "profile1";
        _state = State<TestState>(1);
        // With no conditions met, the frame below records the state as executed but writes no save
        // file, as the first asserts expect.
        _state.Conditions = false;
        FlowData day = Day(0, _state);
        Engine.Build(() => new GameObject("Flow").AddComponent<FlowFSMController>()._flows.Add(day));
        Engine.Frame();
    }

    /// <summary>
    /// Single throws unless exactly one save game is found, so every call also checks that the
    /// manager keeps one save file.
    /// </summary>
    private SaveGame Saved()
    {
        return _manager.GetAllSaveGamesWithPath().Single();
    }

    [Fact]
    public void ProgressIsRecordedInTheSessionAndSavedWhenAConditionIsMet()
    {
        SaveGame session = _manager.CurrentSession;
        Assert.Equal(new long[] { 1 }, session.ExecutedStates);
        Assert.False(File.Exists(Path.Combine(_saves, "profile1.osg")));

        _manager.AddPositiveConditionStateToSession(_state);
        Assert.Equal(1, Saved().DayConditionMetCounts[0]);
        // Adding the same state a second time leaves the count for day 0 at 1, not 2.
        _manager.AddPositiveConditionStateToSession(_state);
        Assert.Equal(1, session.DayConditionMetCounts[0]);
        // Stores outcome 2 under key 1, which is read back both from the file and as a ushort from
        // the session.
        _manager.AddIfElseOutcomeToSession(1, 2);
        Assert.Equal(2, Saved().SessionStates[1].IfElseOutcome);
        Assert.Equal((ushort)2, _manager.RequestIfElseOutcomeFromSession(1));

        _manager.AddWaitingStateCountToSession(9, 2);
        Assert.Equal(2, Saved().WaitingStateCounts[9]);
        Assert.Equal(2, _manager.RequestWaitingStateCount(9));
        // A key with no stored count, here 8, gives -1.
        Assert.Equal(-1, _manager.RequestWaitingStateCount(8));

        _manager.AddDiscoveredChunkToSessionChunks("c");
        _manager.AddSubmittedChunkToSession("c");
        _manager.FlagChunkAsIgnored("c", true);
        // Submitting a chunk that was never discovered logs an error naming it and adds no entry,
        // as the next two asserts check.
        _manager.AddSubmittedChunkToSession("undiscovered");
        Assert.Equal(new ChunkInfo { WasDiscovered = true, WasSubmitted = true, IsIgnored = true }, session.SessionChunks["c"]);
        Assert.False(session.SessionChunks.ContainsKey("undiscovered"));
        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.text.Contains("undiscovered"));

        _manager.AddBookmarkFoundDuringGameToSaveGame("site", App.AppType.Insider);
        _manager.UpdateSessionBookmarkVisitedState("chat", App.AppType.Listener);
        _manager.AddVisitedHyperLinkIdToSession("site");
        // Visiting the same link twice leaves one entry in VisitedHyperLinkTargetIds.
        _manager.AddVisitedHyperLinkIdToSession("site");
        Assert.Equal(new[] { "site" }, session.GetAllBookmarksFoundDuringSessionByAppType(App.AppType.Insider));
        Assert.Empty(session.GetAllBookmarksFoundDuringSessionByAppType(App.AppType.Reader));
        // Sorting makes the comparison independent of the order the session returns the bookmarks
        // in.
        Assert.Equal(new[] { "chat", "site" }, session.GetAllVisitedBookmarks().OrderBy(b => b));
        Assert.Equal(0, session.SessionBookmarksFoundAtDay["site"]);
        Assert.Equal(new[] { "site" }, session.VisitedHyperLinkTargetIds);
        Assert.Equal(1, session.GetCurrentDay());
    }
}
