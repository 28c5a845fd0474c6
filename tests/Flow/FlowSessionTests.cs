/*
 * Tests how the flow controller writes its progress into the save game session and how a save is
 * replayed: against a flow whose version changed, day by day through a game scene, and after a
 * fast-forwarded day. Build creates the SaveGameManager and SaveGameChanges and gives them a
 * frame. It then applies the session, if one is given, before building the controller, so the
 * controller starts with the save in place. Changes builds one entry of a flow's version history
 * from added edges and states, and BuildGameScene adds the desktop tools a replay reaches when a
 * day ends.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FlowBuilder;
using static SceneParts;

public class FlowSessionTests : EngineTest
{
    /// <summary>
    /// Kept so tests can read CurrentSession and UpdatingGameFromSaveGame.
    /// </summary>
    private SaveGameManager _saveGameManager;

    private FlowFSMController Build(SaveGame session, params FlowData[] days)
    {
        _saveGameManager = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        _saveGameManager.gameObject.AddComponent<SaveGameChanges>();
        // The frame lets the manager start before UpdateGame receives the session.
        Engine.Frame();
        if (session != null)
        {
            _saveGameManager.UpdateGame(session);
        }
        FlowFSMController controller = null;
        Engine.Build(() =>
        {
            controller = new GameObject("Flow").AddComponent<FlowFSMController>();
            controller._flows.AddRange(days);
        });
        Engine.Frame();
        return controller;
    }

    private static FlowStateCollectionObject.FlowChanges Changes(FlowEdge[] edges, params FlowState[] states)
    {
        var changes = new FlowStateCollectionObject.FlowChanges();
        changes.EdgeChanges.AddedEdges.AddRange(edges);
        // Each added state is referenced directly and by its object id.
        changes.AddedStates = states.Select(s => new StateReference { State = s, StateID = s._objectId }).ToArray();
        return changes;
    }

    [Fact]
    public void ControllerKeepsProgressInTheSession()
    {
        TestState start = State<TestState>(1), decision = State<TestState>(2);
        TestState taken = State<TestState>(3), skipped = State<TestState>(4);
        // Decision takes pin 1 to taken, whose conditions are false, so the flow stops there with
        // three states executed.
        decision.OutPin = 1;
        taken.Conditions = false;
        Connect(start, decision);
        Connect(decision, skipped, pin: 0);
        Connect(decision, taken, pin: 1);
        FlowData day = Day(0, start, decision, taken, skipped);
        // One changes entry in the history gives day 0 version number 1, as asserted below.
        day._states._flowChangesReferences.Add(new FlowStateCollectionObject.FlowChanges());

        FlowFSMController controller = Build(null, day);
        SaveGame session = _saveGameManager.CurrentSession;

        // Only states whose conditions were met get session entries: start with -1 for no if-else
        // outcome, and decision with its chosen pin 1. That makes the met count for day 0 two.
        Assert.Equal(new long[] { 1, 2, 3 }, session.ExecutedStates);
        Assert.Equal(new long[] { 1, 2 }, session.SessionStates.Keys.OrderBy(k => k));
        Assert.Equal(1, session.SessionStates[2].IfElseOutcome);
        Assert.Equal(-1, session.SessionStates[1].IfElseOutcome);
        Assert.Equal(2, session.DayConditionMetCounts[0]);
        Assert.Equal(1, session.LevelFlowVersionNumbers[0]);

        // With saving on met conditions and a profile name, meeting taken's conditions raises the
        // count to 3, writes profile1.osg under the default path, and the controller reports the
        // ending flow as playing.
        _saveGameManager.SaveOnConditionMet = true;
        _saveGameManager.SavingSaveGameName = "profile1";
        taken.Conditions = true;
        controller.Tick();
        Assert.Equal(3, session.DayConditionMetCounts[0]);
        Assert.True(System.IO.File.Exists(SaveGameManager.GetDefaultLocalSavegamePath().FullName + "profile1.osg"));
        Assert.True(controller.IsPlayingEndingFlow);
    }

    [Fact]
    public void AReplayedSaveIsAdaptedToANewerFlow()
    {
        TestState start = State<TestState>(1), executed = State<TestState>(2), added = State<TestState>(3);
        TestState old = State<TestState>(4), target = State<TestState>(5);
        // OldEdge belongs to version 1 of the change history below, and newEdge to version 2.
        FlowStateConnection oldEdge = Connect(start, target), newEdge = Connect(added, target);
        FlowData day = Day(0, start, executed, added, old, target);
        // Version 1 adds the start-to-target edge and state old; version 2 adds the
        // added-to-target edge and states executed and added.
        day._states._flowChangesReferences.Add(Changes(new[] { new FlowEdge { FromState = start, ToState = target } }, old));
        day._states._flowChangesReferences.Add(Changes(new[] { new FlowEdge { FromState = added, ToState = target } }, executed, added));

        // The save is at version 1 and has executed states 1 and 2.
        SaveGame session = new SaveGame();
        session.LevelFlowVersionNumbers[0] = 1;
        session.ExecutedStates.AddRange(new long[] { 1, 2 });
        session.SessionStates.Add(1, new StateInfo { IfElseOutcome = -1 });
        Build(session, day);

        // Only version 2's changes are marked: its edge ignores traversal while loading, and added
        // ignores the loading order. Executed, also added in version 2, is in the save and is not
        // marked, and the save keeps its version number.
        Assert.True(newEdge.IgnoreTraversalWhenLoading);
        Assert.False(oldEdge.IgnoreTraversalWhenLoading);
        Assert.True(added.IgnoreSaveGameLoadingOrder);
        Assert.False(executed.IgnoreSaveGameLoadingOrder);
        Assert.False(old.IgnoreSaveGameLoadingOrder);
        Assert.Equal(1, session.LevelFlowVersionNumbers[0]);

        // a save of the newest version, loaded next in the same run, replays in its own order
        SaveGameChanges.Instance.AssertSaveGameCompatibility(0, 2, new SaveGame());
        // Checking a save at version 2 clears both marks.
        Assert.False(newEdge.IgnoreTraversalWhenLoading);
        Assert.False(added.IgnoreSaveGameLoadingOrder);

        // With two changes entries for day 0, a save at version 3 is newer than the build and
        // counts as incompatible.
        Assert.False(session.IsIncompatibleDueToNewerVersionThanCurrentBuild());
        session.LevelFlowVersionNumbers[0] = 3;
        Assert.True(session.IsIncompatibleDueToNewerVersionThanCurrentBuild());
    }

    /// <summary>The objects of the game scene that a replay reaches at a day's end and at its own.</summary>
    private void BuildGameScene()
    {
        Engine.Build(() =>
        {
            // Each tab app below gets the bookmark presenter of its own kind.
            new GameObject("Cosmos").AddComponent<Cosmos>();
            new GameObject("Demiurge").AddComponent<Demiurge>();
            Sound();
            Atmo();

            Reader reader = Tabbed<Reader>("Reader");
            reader._bookmarkPresenter = reader.gameObject.AddComponent<WebsiteBookmarkPresenter>();
            Insider insider = Tabbed<Insider>("Insider");
            insider._bookmarkPresenter = insider.gameObject.AddComponent<InsiderDocumentBookmarkPresenter>();
            Listener listener = Tabbed<Listener>("Listener");
            listener._chatBookmarkPresenter = listener.gameObject.AddComponent<ChatBookmarkPresenter>();

            LogoutTool logout = Add<LogoutTool>("Logout");
            logout._debriefingUI = new GameObject("Debriefing");
            logout._logoutToDebriefing = Add<Button>("LogoutButton");
            logout._nextDayButton = Add<Button>("NextDay");
            logout._toMainMenuButton = Add<Button>("MainMenu");
            logout._episodeLabelTop = Add<TextMeshProUGUI>("Top");
            logout._episodeLabelBottom = Add<TextMeshProUGUI>("Bottom");
            IngameMenuTool menu = Add<IngameMenuTool>("IngameMenu");
            menu._ingameMenuUI = Child("menu", menu.transform);
            menu._dateLabel = Add<TextMeshProUGUI>("date", menu.transform);
            // One button fills all four of the menu's button fields.
            menu._toggleLogButton = menu._toggleLogButtonOrwellLogo = menu._toggleLogButtonOrwellLogoIngameMenu = menu._quitButton = Add<Button>("buttons", menu.transform);
            menu._toMainMenuButtonGO = Child("to main menu", menu.transform);
            DateTool date = Add<DateTool>("Date");
            date._dateLabel = Add<TextMeshProUGUI>("date", date.transform);
            // The date starts at April 13, 2017, so one day on it reads April 14.
            date._dateLabel.text = "April 13, 2017";
            new GameObject("Apps").AddComponent<ApplicationManager>()._gameHeaderUI = new GameObject("Header");
        });
    }

    [Fact]
    public void ASaveIsReplayedDayByDayUntilLoadingEnds()
    {
        // Day 0 runs start, then the level end and the chunk state; day 1 begins with the
        // end-of-game state and leads to open, which starts closed.
        TestState start = State<TestState>(1), open = State<TestState>(4);
        LevelCompleteState end = State<LevelCompleteState>(2);
        // the end of the game is not played again while a save is replayed
        EndOfGameState next = State<EndOfGameState>(3);
        NewDataChunkState chunkState = State<NewDataChunkState>(5);
        chunkState._chunkId = "c1";
        open.Conditions = false;
        Connect(start, end);
        Connect(start, chunkState);
        Connect(next, open);

        SaveGame session = new SaveGame { TickerIsActive = true };
        // The save's execution order runs into day 1, with two met conditions for day 0 and one
        // for day 1.
        session.ExecutedStates.AddRange(new long[] { 1, 5, 2, 3, 4 });
        foreach (long id in new long[] { 1, 2, 3 }) session.SessionStates.Add(id, new StateInfo { IfElseOutcome = -1 });
        session.DayConditionMetCounts[0] = 2;
        session.DayConditionMetCounts[1] = 1;
        BuildGameScene();
        // An inactive chunk with id c1 is initialised before the build, for the replayed chunk
        // state to bind to.
        ImageDataChunk chunk = new GameObject("chunk").AddComponent<ImageDataChunk>();
        chunk.gameObject.SetActive(false);
        chunk.Id = "c1";
        chunk.Initialize();
        FlowFSMController controller = Build(session, Day(0, start, end, chunkState), Day(1, next, open));

        // Right after the build, the replay has reached day 1 with both dates one day on and open
        // executed, while the manager still reports updating from the save.
        Assert.Equal(1, controller.CurrentFlowIndex);
        Assert.Equal("April 14, 2017", ApplicationManager.DateTool._dateLabel.text);
        Assert.Equal("Apr 14\n2017", ApplicationManager.IngameMenu._dateLabel.text);
        Assert.True(open.WasExecuted);
        Assert.True(_saveGameManager.UpdatingGameFromSaveGame);
        Assert.True(Engine.RunUntil(() => !_saveGameManager.UpdatingGameFromSaveGame, 5f));
        // The chunk is bound to the replayed state and has expired within a second.
        Assert.Same(chunkState, chunk.ChunkState);
        Engine.RunFor(1f);
        Assert.True(chunk.HasExpired);
        // Open's conditions come from the live state, not the save. Meeting them adds a second met
        // condition for day 1 and leaves the replayed execution order unchanged.
        Assert.False(open.ConditionsMet);
        open.Conditions = true;
        controller.Tick();
        Assert.Equal(2, session.DayConditionMetCounts[1]);
        Assert.Equal(new long[] { 1, 5, 2, 3, 4 }, session.ExecutedStates);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }

    [Fact]
    public void AFastForwardedDayGoesOnToTheNextDayByItselfAndALastDayWaitsForTheDebriefing()
    {
        // Day 0 is fast-forwarded and moves to day 1 by itself. There the last level-complete
        // state executes but stays unmet, with the logout button shown.
        TestState start = State<TestState>(1), next = State<TestState>(3);
        LevelCompleteState end = State<LevelCompleteState>(2), last = State<LevelCompleteState>(4);
        Connect(start, end);
        Connect(next, last);
        FlowData day = Day(0, start, end);
        day._options._fastForwardMode = true;

        BuildGameScene();
        FlowFSMController controller = Build(null, day, Day(1, next, last));

        Assert.Equal(1, controller.CurrentFlowIndex);
        Assert.Equal(2, _saveGameManager.CurrentSession.DayConditionMetCounts[0]);
        Assert.True(last.WasExecuted);
        Assert.False(last.ConditionsMet);
        Assert.True(ApplicationManager.LogoutTool._logoutToDebriefing.gameObject.activeSelf);

        // Marking the debriefing as opened lets the last state pass on the next tick and starts
        // the ending flow.
        last.DebriefingOpened = true;
        controller.Tick();
        Assert.True(controller.IsPlayingEndingFlow);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
