/*
 * Checks the in-game pause menu on a desktop scene of a single test state. Escape toggles the menu
 * and the time scale, the menu's date label follows the date tool, and objectives move from the
 * open list to the completed one. Build must run first in each test, since the helpers read the
 * _scene it sets.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;
using static FlowBuilder;
using static SceneParts;

public class IngameMenuTests : EngineTest
{
    private DesktopScene _scene;

    private void Build()
    {
        AudioListener.pause = false;
        _scene = new DesktopScene(Day(0, State<TestState>(1)));
        Engine.Frame();
    }

    private static string Text(Transform entry, int label)
    {
        // Inactive labels are included; index 0 holds an entry's headline and 1 its text, going by
        // the assertions below.
        return entry.GetComponentsInChildren<TextMeshProUGUI>(true)[label].text;
    }

    private void Escape()
    {
        // The frame after the key press lets the menu react to it.
        Input.Press(KeyCode.Escape);
        Engine.Frame();
    }

    [Fact]
    public void EscapeTogglesThePausedMenuWhichShowsDateAndObjectives()
    {
        Build();
        // Opening the menu sets the time scale to 0 and logs the open clip. The quit pop-up is
        // dismissed with No before Escape closes the menu and restores a time scale of 1.
        Escape();
        Assert.True(_scene.Menu.IsOpen);
        Assert.True(_scene.Menu._ingameMenuUI.activeSelf);
        Assert.True(_scene.Menu._additionalIngameMenuOverlay.IsActive);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains(Debug.Messages, m => m.text.Contains("clip: ingame_menu_open"));
        _scene.Menu._quitButton.onClick.Invoke();
        // The wait lets the pop-up come up before its No button is clicked through the pointer
        // interface.
        Engine.RunFor(1f);
        ((UnityEngine.EventSystems.IPointerClickHandler)_scene.PopUp.NoButton).OnPointerClick(null);
        Assert.False(_scene.PopUp.IsPopUpActive);
        Escape();
        Assert.False(_scene.Menu._ingameMenuUI.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains(Debug.Messages, m => m.text.Contains("clip: ingame_menu_close"));

        // One day on, both date labels show the next date. GetDateMMMdd(3) gives the date three
        // days after the first: from Apr 13 that is Apr 16.
        _scene.Date.IncreaseDayIndex();
        Assert.Equal("April 14, 2017", _scene.Date._dateLabel.text);
        Assert.Equal("Apr 14\n2017", _scene.Menu._dateLabel.text);
        Assert.Equal(1, _scene.Date.DateIndex);
        Assert.Equal("Apr 16", _scene.Date.GetDateMMMdd(3));

        // With the person registered, the lowercase id in the objective text becomes Anna and that
        // objective's entry shows a portrait.
        Person("anna", "Anna Veit", "Anna");
        _scene.Menu.AddNewObjective(7, "New Objective", "Find out who anna is.", "anna");
        _scene.Menu.AddNewObjective(8, "New Objective", "Read the news.", "");
        Transform open = _scene.Menu._newObjectiveParent;
        // Child 0 is not one of these objectives; the objective added later sits at index 1, above
        // the earlier one.
        Assert.Equal(3, open.childCount);
        Assert.Equal("Read the news.", Text(open.GetChild(1), 1));
        Assert.Equal("Find out who Anna is.", Text(open.GetChild(2), 1));
        Assert.True(open.GetChild(2).GetComponent<ObjectiveIngameMenuEntry>()._portrait.gameObject.activeSelf);
        Assert.False(open.GetChild(1).GetComponent<ObjectiveIngameMenuEntry>()._portrait.gameObject.activeSelf);

        // Completing 7 moves its entry over. Completing 9 before it exists, then adding it, puts
        // it straight into the completed list, leaving two open children and three completed after
        // a frame.
        _scene.Menu.SetObjectiveCompleted(7, "anna");
        _scene.Menu.SetObjectiveCompleted(9, "");
        _scene.Menu.AddNewObjective(9, "New Objective", "Early bird.", "");
        Engine.Frame();
        Assert.Equal(2, open.childCount);
        Transform done = _scene.Menu._completedObjectiveParent;
        Assert.Equal(3, done.childCount);
        Assert.Equal("Early bird.", Text(done.GetChild(1), 1));
        // A completed entry gets the Solved Objective headline but keeps its text and the person's
        // portrait.
        Assert.Equal("Solved Objective", Text(done.GetChild(2), 0));
        Assert.Equal("Find out who Anna is.", Text(done.GetChild(2), 1));
        ObjectiveIngameMenuEntry solved = done.GetChild(2).GetComponent<ObjectiveIngameMenuEntry>();
        Assert.True(solved._portrait.gameObject.activeSelf);
        Assert.Same(PortraitManager.GetPortrait("anna"), solved._portrait.sprite);

        // an objective whose entry was cleared away is not solved from the destroyed entry
        _scene.Menu.RemoveAllObjectiveEntries();
        Engine.Frame();
        // After the clear, only the first child of the completed list remains. Completing 8 adds
        // nothing and raises no exception.
        _scene.Menu.SetObjectiveCompleted(8, "");
        Engine.Frame();
        Assert.Equal(1, done.childCount);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }

    [Fact]
    public void TheMenuDoesNotOpenOverAPopUpADayTransitionOrTheEndAnimation()
    {
        Build();
        // Outside exhibition mode, the quit button is shown and the to-main-menu button is hidden.
        Assert.False(_scene.Menu._toMainMenuButtonGO.activeSelf);
        Assert.True(_scene.Menu._quitButtonGO.activeSelf);

        // While the quit pop-up is up, Escape does not open the menu.
        _scene.Menu._quitButton.onClick.Invoke();
        Assert.True(_scene.PopUp.IsPopUpActive);
        Escape();
        Assert.False(_scene.Menu.IsOpen);
        _scene.PopUp.NoButton.onClick.Invoke();

        // Show(true) is refused during a fade to the next day, and ToogleShow is refused while the
        // static end-animation flag is set; the flag is reset in finally.
        _scene.Logout.FadingToNextDay = true;
        _scene.Menu.Show(true);
        Assert.False(_scene.Menu.IsOpen);
        _scene.Logout.FadingToNextDay = false;

        EndOfGameAnimation.AnimationIsRunning = true;
        try
        {
            _scene.Menu.ToogleShow();
            Assert.False(_scene.Menu.IsOpen);
        }
        finally
        {
            EndOfGameAnimation.AnimationIsRunning = false;
        }

        // With neither condition in place, the log toggle button opens the menu.
        _scene.Menu._toggleLogButton.onClick.Invoke();
        Assert.True(_scene.Menu.IsOpen);
    }

    [Fact]
    public void ExhibitionModeHidesQuitAndMovesTheLogoutButtonDown()
    {
        // The variable is set before Build and removed in finally so later tests are not in
        // exhibition mode.
        Environment.SetEnvironmentVariable("GAME_EXHIBITION_MODE", "1");
        try
        {
            Build();
            Assert.False(_scene.Menu._quitButtonGO.activeSelf);
            // Without the quit button, the to-main-menu button moves down to y = -120.
            Assert.Equal(-120f, _scene.Menu._toMainMenuButtonGO.transform.localPosition.y);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_EXHIBITION_MODE", null);
        }
    }
}
