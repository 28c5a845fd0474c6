/*
 * Drives the end-of-game sequence on a desktop scene built in code. LastDay chains a start state
 * into an EndOfGameState with four websites, then one more state, and can replay a save first.
 * Each test then advances engine time and asserts on what the animation shows. The first test
 * triggers the end by letting the start state's conditions pass, then follows it through the
 * websites, the credits and the switch to the main menu. The second lets a replayed save reach the
 * end by itself. Both clear the static AnimationIsRunning flag in finally, so a failed assertion
 * cannot leave it set.
 */
using Orwell.Documents;
using Orwell.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static FlowBuilder;

public class EndOfGameTests : EngineTest
{
    /// <summary>
    /// Returns the four world-space corners of a rect; the first test compares the background's
    /// corners before and after the animation.
    /// </summary>
    private static Vector3[] Corners(RectTransform rect)
    {
        var corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        return corners;
    }

    /// <summary>
    /// The last day: its first state, then the end of the game with four websites, then one more
    /// state; a save given is replayed.
    /// </summary>
    private static DesktopScene LastDay(TestState start, SaveGame save = null)
    {
        AudioListener.pause = false;
        // The MainMenu scene creates a ProfileScreen object when it loads; Game is loaded first so
        // it is the active scene, which the first test later expects to be unloaded.
        SceneManager.RegisterScene("Game", () => { });
        SceneManager.RegisterScene("MainMenu", () => new GameObject("ProfileScreen"));
        SceneManager.LoadScene("Game");
        new GameObject("MainMenuSceneLoader").AddComponent<MainMenuSceneLoader>();
        // Ids 2 and 3 follow the start state's id, which both callers pass as 1.
        EndOfGameState endOfGame = State<EndOfGameState>(2);
        TestState after = State<TestState>(3);
        Connect(start, endOfGame);
        Connect(endOfGame, after);
        // With a save, the manager and its changes component get one frame to start before
        // UpdateGame replays the save; DontSaveGame is set before that.
        if (save != null)
        {
            SaveGameManager saves = new GameObject("Saves").AddComponent<SaveGameManager>();
            saves.gameObject.AddComponent<SaveGameChanges>();
            saves.DontSaveGame = true;
            Engine.Frame();
            saves.UpdateGame(save);
        }
        // Day 0 holds all three states. The websites are created inside Engine.Build, and their
        // ids end1 to end4 are added to the end state's list in the order the first test expects
        // them to be shown.
        var scene = new DesktopScene(Day(0, start, endOfGame, after));
        GameObject pages = new GameObject("Pages");
        Engine.Build(() =>
        {
            OnlinePresence presence = pages.AddComponent<OnlinePresence>();
            for (int i = 1; i <= 4; i++)
            {
                Website website = SceneParts.Add<Website>("end" + i, pages.transform);
                website._id = "end" + i;
                website._onlinePresence = presence;
                endOfGame._websites.Add("end" + i);
            }
        });
        // After this frame, the start state has run. The end has not begun if the start state's
        // conditions are false.
        pages.SetActive(false);
        Engine.Frame();
        return scene;
    }

    [Fact]
    public void TheLastDaysPassOnTheReaderThenTheCreditsRunIntoTheMainMenu()
    {
        // A fixed resolution lets the background's world corners be compared before and after the
        // sequence.
        Screen.SetResolution(1920, 1080, false);
        TestState start = State<TestState>(1);
        // Holding the start state closed lets the content's parent, position and the background
        // corners be recorded before the end begins.
        start.Conditions = false;
        var scene = LastDay(start);
        EndOfGameAnimation end = scene.End;
        RectTransform content = scene.Reader._websitePresenter._websiteParent;
        // Top-left pivot for the website content, which the test later expects scaled to 1.6
        // during the sequence and back to one at its end.
        content.pivot = new Vector2(0f, 1f);
        Transform contentParent = content.parent;
        Vector3 contentPosition = content.localPosition;
        Vector3[] background = Corners(end.BackgroundImage.rectTransform);

        try
        {
            // Passing the start state and ticking the flow enters the end state; from then on, the
            // event system is disabled.
            start.Conditions = true;
            scene.Flow.Tick();
            Assert.True(EndOfGameAnimation.AnimationIsRunning);
            Assert.False(end._eventSystem.enabled);
            // After one second, the UI is hidden, the content sits under the UI's parent, zoomed
            // to 1.6, and the Listener's window is closed.
            Engine.RunFor(1f);
            Assert.False(end.UIParent.activeSelf);
            Assert.Same(end.UIParent.transform.parent, content.parent);
            Assert.Equal(new Vector3(1.6f, 1.6f, 1.6f), content.localScale);
            Assert.False(scene.Listener.GetComponent<Orwell.Applications.Presenter.WindowPresenter>().IsWindowShown);
            // By five seconds in, the first of the four sites is shown.
            Engine.RunFor(4f);
            Assert.Equal("end1", scene.Reader._websitePresenter.CurrentDocument._id);
            Assert.Equal("April 14, 2017", scene.Date._dateLabel.text);

            // Polls in 0.05 s steps for up to 60 s. When the walk is done, the last site is shown
            // and the content, UI and background are back where they were, the corners within 0.01
            // units. The animation flag stays set until the credits.
            Assert.True(Engine.RunUntil(() => EndOfGameAnimation.EndSequenceDone, 60f, 0.05f));
            Assert.Equal("end4", scene.Reader._websitePresenter.CurrentDocument._id);
            Assert.Equal("April 17, 2017", scene.Date._dateLabel.text);
            Assert.Same(contentParent, content.parent);
            Assert.Equal(contentPosition, content.localPosition);
            Assert.Equal(Vector3.one, content.localScale);
            Assert.True(end.UIParent.activeSelf);
            Assert.Equal(Vector3.one, end.UIParent.transform.localScale);
            Vector3[] after = Corners(end.BackgroundImage.rectTransform);
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Vector3.Distance(background[i], after[i]) < 0.01f);
            }
            Assert.False(end.TransparentOverlay.IsActive);
            Assert.True(EndOfGameAnimation.AnimationIsRunning);

            // The credits hide the UI and the cursor. The flag clears and the cursor returns once
            // MainMenu is active, and the Game scene must then become invalid within five seconds.
            Assert.True(Engine.RunUntil(() => end.Credits.activeSelf, 60f, 0.05f));
            Assert.False(Cursor.visible);
            Assert.False(end.UIParent.activeSelf);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 120f, 0.05f));
            Assert.False(EndOfGameAnimation.AnimationIsRunning);
            Assert.True(Cursor.visible);
            Assert.True(Engine.RunUntil(() => !SceneManager.GetSceneByName("Game").IsValid(), 5f));
            Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
        }
        finally
        {
            // AnimationIsRunning is static, so it is cleared here even when an assertion fails.
            EndOfGameAnimation.AnimationIsRunning = false;
        }
    }

    [Fact]
    public void ASaveWrittenBeforeTheEndOfTheGameStartsItOnceLoaded()
    {
        // The save records state 1 as executed with no if-else outcome and one met condition for
        // day 0, so the replay goes on from there into the end state.
        SaveGame save = new SaveGame { TickerIsActive = true };
        save.ExecutedStates.Add(1);
        save.SessionStates.Add(1, new StateInfo { IfElseOutcome = -1 });
        save.DayConditionMetCounts[0] = 1;
        DesktopScene scene = LastDay(State<TestState>(1), save);

        try
        {
            // The end must start within five seconds of the replay, and by then the manager no
            // longer reports updating from the save.
            Assert.True(Engine.RunUntil(() => EndOfGameAnimation.AnimationIsRunning, 5f));
            Assert.False(SaveGameManager.Instance.UpdatingGameFromSaveGame);
            Assert.True(Engine.RunUntil(() => EndOfGameAnimation.EndSequenceDone, 60f, 0.05f));
            Assert.Equal("end4", scene.Reader._websitePresenter.CurrentDocument._id);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 120f, 0.05f));
            Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
        }
        finally
        {
            EndOfGameAnimation.AnimationIsRunning = false;
        }
    }
}
