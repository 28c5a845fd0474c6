/*
 * Tests the commentary tool against a flow controller in a scene assembled in code. BuildScene
 * wires the tool, its presenter's modal and non-modal UI, an event manager and a one-day flow.
 * Commentary creates a NewCommentaryState whose lines are all spoken by anna, and Click presses
 * the modal button and waits for the next comment. The tests check the order in which queued
 * commentaries appear, how blocking completes them so the flow goes on, how a line waits for a
 * state, and how objective changes are shown.
 */
using Orwell.Applications;
using Orwell.Flow.Events;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static FlowBuilder;
using static SceneParts;

public class CommentaryTests : EngineTest
{
    /// <summary>
    /// These three are set by BuildScene and read by every test.
    /// </summary>
    private CommentaryTool _tool;
    private CommentaryPresenter _presenter;
    private FlowFSMController _controller;

    private void BuildScene(params FlowState[] flow)
    {
        Engine.Build(() =>
        {
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            Sound();
            new GameObject("Cosmos").AddComponent<Cosmos>();
            new GameObject("Language").AddComponent<GameLanguage>();
            new GameObject("Portraits").AddComponent<PortraitManager>();
            new GameObject("ChunkInfo").AddComponent<ChunkInfoWindowTool>();
            FlowEventManager events = new GameObject("Events").AddComponent<FlowEventManager>();
            events._counter = new GameObject("Counter");
            events._counterLabel = Add<TextMeshProUGUI>("CounterLabel");

            GameObject commentary = new GameObject("Commentary");
            _tool = commentary.AddComponent<CommentaryTool>();
            _tool._overlay = Overlay("Overlay");
            // The log limit is three entries, while the first test shows four lines.
            _tool._numberOfMaxLogEntries = 3;
            // The presenter is not added here; GetComponent finds it on the object the tool was
            // added to.
            _presenter = commentary.GetComponent<CommentaryPresenter>();
            _presenter._modalWindow = new GameObject("Modal");
            _presenter._modalButton = _presenter._modalWindow.AddComponent<Button>();
            _presenter._modalHeaderLabel = Add<TextMeshProUGUI>("Header");
            _presenter._modalTextLabel = Add<TextMeshProUGUI>("Text");
            _presenter._fileNumberLabel = Add<TextMeshProUGUI>("FileNumber");
            _presenter._portrait = Add<Image>("Portrait");
            _presenter._nonModalComment = new GameObject("NonModal");
            _presenter._nonModalSpeakerLabel = Add<TextMeshProUGUI>("NonModalSpeaker");
            _presenter._nonModalTextLabel = Add<TextMeshProUGUI>("NonModalText");
            _presenter._objectiveHeader = new GameObject("Objectives").transform;
            _presenter._objectiveEntryPrefab = Add<TextMeshProUGUI>("ObjectivePrefab");
            _presenter._log = new GameObject("Log");

            _controller = new GameObject("Flow").AddComponent<FlowFSMController>();
            _controller._flows.Add(Day(0, flow));
            new GameObject("Apps").AddComponent<ApplicationManager>();
        });
        // The person is registered after the build so the modal header shows Anna for speaker id
        // anna.
        Person("anna", "Anna", "Anna");
    }

    private static NewCommentaryState Commentary(long id, int priority, params string[] lines)
    {
        NewCommentaryState commentary = State<NewCommentaryState>(id);
        commentary.Priority = priority;
        for (int i = 0; i < lines.Length; i++)
        {
            // Line ids derive from the commentary id: commentary 6 with two lines gets 60 and 61,
            // apart from the single-digit state ids.
            NewCommentaryLineState line = State<NewCommentaryLineState>(id * 10 + i);
            line._speakerId = "anna";
            line._text = lines[i];
            commentary._commentLines.Add(line);
        }
        return commentary;
    }

    private void Click()
    {
        // Passes a PointerEventData with no event system, then waits 1.5 s for the next comment to
        // appear.
        _presenter._modalButton.OnPointerClick(new PointerEventData(null));
        Engine.RunFor(1.5f);
    }

    [Fact]
    public void CommentariesShowOneAtATimeByPriorityEachWaitingForItsClick()
    {
        // Start leads to first and to gate. The gate, closed at first, leads to low with priority
        // 3 and high with priority 1, and only high leads on to end.
        TestState start = State<TestState>(1), gate = State<TestState>(2), end = State<TestState>(3);
        NewCommentaryState first = Commentary(4, 5, "a1");
        NewCommentaryState low = Commentary(5, 3, "b1"), high = Commentary(6, 1, "c1", "c2");
        gate.Conditions = false;
        Connect(start, first);
        Connect(start, gate);
        Connect(gate, low);
        Connect(gate, high);
        Connect(high, end);
        BuildScene(start, first, gate, low, high, end);

        Engine.RunFor(1.5f);
        Assert.True(_presenter.IsModalWindowOpened);
        Assert.Equal("a1", _presenter._modalTextLabel.text);
        Assert.Equal("Anna", _presenter._modalHeaderLabel.text);

        // Opening the gate while a1 is shown queues both commentaries but leaves a1 on screen;
        // first's conditions are met only after its click.
        gate.Conditions = true;
        _controller.Tick();
        Engine.RunFor(1.5f);
        Assert.Equal("a1", _presenter._modalTextLabel.text);
        Assert.False(first.ConditionsMet);

        Click();
        Assert.True(first.ConditionsMet);
        // The lower Priority value goes first, so high's two lines show before low's. High
        // finishing lets end execute while b1 is shown.
        Assert.Equal("c1", _presenter._modalTextLabel.text);
        Click();
        Assert.Equal("c2", _presenter._modalTextLabel.text);
        Click();
        Assert.True(end.WasExecuted);
        Assert.Equal("b1", _presenter._modalTextLabel.text);
        Click();

        Assert.False(_presenter.IsModalWindowOpened);
        Assert.True(low.ConditionsMet);
        // Four lines were shown, but the log holds the last three, matching the limit of three set
        // in BuildScene.
        Assert.Equal(new[] { "c1", "c2", "b1" }, _tool.GetLog());
    }

    [Fact]
    public void BlockingCompletesTheQueuedCommentariesSoTheFlowGoesOn()
    {
        TestState start = State<TestState>(1), after = State<TestState>(2);
        // Priority 0 shows before priority 1, and only the queued commentary leads on to after.
        NewCommentaryState shown = Commentary(3, 0, "first"), queued = Commentary(4, 1, "second");
        Connect(start, shown);
        Connect(start, queued);
        Connect(queued, after);
        BuildScene(start, shown, queued, after);

        Engine.RunFor(1.5f);
        Assert.Equal("first", _presenter._modalTextLabel.text);
        // Blocking while first is shown marks the queued commentary as fully shown, lets after
        // execute, and leaves nothing pending.
        _tool.BlockCommentaries(true);
        Assert.True(queued.WereAllCommentsShown);
        Assert.True(after.WasExecuted);
        Assert.False(_tool.IsCommentaryPending());
    }

    [Fact]
    public void BlockedCommentariesCompleteWaitingLinesTurnNonModalAndObjectivesWaitForTheirClick()
    {
        // Blocked leads through afterBlocked to task and to waiting; waiting's first line waits
        // for task, which starts closed.
        TestState start = State<TestState>(1), task = State<TestState>(2), afterBlocked = State<TestState>(3);
        NewCommentaryState blocked = Commentary(4, 0, "never shown");
        NewCommentaryState waiting = Commentary(5, 0, "do the task", "done");
        task.Conditions = false;
        waiting._commentLines[0]._waitForState = task;
        Connect(start, blocked);
        Connect(blocked, afterBlocked);
        Connect(afterBlocked, task);
        Connect(afterBlocked, waiting);
        BuildScene(start, blocked, afterBlocked, task, waiting);

        // Blocking before any frame runs completes blocked, so the flow reaches afterBlocked.
        _tool.BlockCommentaries(true);
        Engine.RunFor(1f);
        Assert.True(blocked.WereAllCommentsShown);
        Assert.True(afterBlocked.WasExecuted);

        // After unblocking, a tick lets waiting show its first line. Its click turns it into a
        // non-modal comment while task is still closed, and the event counter stays hidden.
        _tool.BlockCommentaries(false);
        _controller.Tick();
        Engine.RunFor(1.5f);
        Assert.Equal("do the task", _presenter._modalTextLabel.text);
        Click();
        Assert.False(_presenter.IsModalWindowOpened);
        Assert.True(_presenter._nonModalComment.activeSelf);
        Assert.Equal("do the task", _presenter._nonModalTextLabel.text);
        Assert.False(FlowEventManager.GetInstance()._counter.activeSelf);

        // Within half a second of task opening, the non-modal comment is hidden and the next line
        // shows modally.
        task.Conditions = true;
        Engine.RunFor(0.5f);
        Assert.False(_presenter._nonModalComment.activeSelf);
        Assert.Equal("done", _presenter._modalTextLabel.text);
        Click();

        // An objective and its solution are registered back to back, and each shows as a modal
        // comment. The objective's entry appears under the header only after its own comment is
        // clicked, and goes once the solved comment is clicked.
        NewObjectiveState objective = State<NewObjectiveState>(6);
        objective._objectiveText = new TextLocalized();
        // The text is set for the current game language.
        objective._objectiveText.SetText(GameLanguage.GetInstance().Language, "Find the source");
        ObjectiveSolvedState solved = State<ObjectiveSolvedState>(7);
        solved._objectiveState = objective;
        _tool.RegisterNewObjectiveChange(objective);
        _tool.RegisterNewObjectiveChange(solved);
        Engine.RunFor(1f);
        Assert.Equal("Find the source", _presenter._modalTextLabel.text);
        Assert.Equal(0, _presenter._objectiveHeader.childCount);

        Click();
        Assert.Equal(1, _presenter._objectiveHeader.childCount);
        Assert.Equal("Solved: Find the source", _presenter._modalTextLabel.text);
        Click();
        Assert.Equal(0, _presenter._objectiveHeader.childCount);
        Assert.False(_presenter.IsModalWindowOpened);
    }
}
