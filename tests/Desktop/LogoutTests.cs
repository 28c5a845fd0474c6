/*
 * Follows logout over two days. The logout button pulses, and finishing work opens a debriefing
 * built from the day's NewDebriefingElementState entries. On day 1 the next-day button fades into
 * day 2; on the last day it leads to the teaser screen instead. Element builds those debriefing
 * states, DayOf chains states in the order given, and Texts reads an entry's first two labels.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static FlowBuilder;
using static SceneParts;

public class LogoutTests : EngineTest
{
    private static NewDebriefingElementState Element(long id, string personId, string text, string headline = null)
    {
        NewDebriefingElementState element = State<NewDebriefingElementState>(id);
        element._personId = personId;
        element._text = text;
        element._globalHeadlineText = headline;
        return element;
    }

    private static FlowData DayOf(int index, params FlowState[] states)
    {
        // Connects each state to the one after it; the first state starts the day through Day.
        for (int i = 1; i < states.Length; i++)
        {
            Connect(states[i - 1], states[i]);
        }
        return Day(index, states);
    }

    private static string[] Texts(Transform entry)
    {
        TextMeshProUGUI[] labels = entry.GetComponentsInChildren<TextMeshProUGUI>(true);
        // Headline or speaker name first, then the text, as the entries are checked below.
        return new[] { labels[0].text, labels[1].text };
    }

    [Fact]
    public void LogoutShowsTheDebriefingThenTheNextDayStartsAndTheLastDayEndsOnTheTeaser()
    {
        AudioListener.pause = false;
        // Day 0 has a person's element, a global one with a headline, then its LevelCompleteState;
        // day 1 has only a LevelCompleteState, so its debriefing is empty.
        var scene = new DesktopScene(
            DayOf(0, Element(1, "anna", "anna lied about her job."), Element(2, "", "Protests downtown.", "Breaking"), State<LevelCompleteState>(3)),
            DayOf(1, State<LevelCompleteState>(4)));
        Engine.Frame();
        Person("anna", "Anna Veit", "Anna");
        LogoutTool logout = scene.Logout;

        // Once the level-complete state is reached, the logout button is active and its first
        // child pulses past scale 1.05 within 0.3 s.
        Assert.True(logout._logoutToDebriefing.gameObject.activeSelf);
        Transform pulse = logout._logoutToDebriefing.transform.GetChild(0);
        Engine.RunFor(0.3f);
        Assert.True(pulse.localScale.x > 1.05f);

        // Clicking resets the pulse to scale one and asks for confirmation; Yes opens the
        // debriefing and hides the header.
        logout._logoutToDebriefing.onClick.Invoke();
        Assert.Equal(Vector3.one, pulse.localScale);
        Assert.Equal("FINISH WORK?", scene.PopUp.TitleLabel.text);
        scene.PopUp.YesButton.onClick.Invoke();
        Assert.True(logout.DebriefingCurrentlyOpen);
        Assert.True(logout._debriefingUI.activeSelf);
        Assert.False(scene.Header.activeSelf);
        Assert.Equal("Summary Day 1", logout._summaryDayXLabel.text);
        Engine.RunFor(1.5f);
        // After 1.5 s the pulse object is destroyed, so Unity's null check is true.
        Assert.True(pulse == null);
        Assert.True(scene.Atmo._mainThemeAudioSource.isPlaying);
        Transform entries = logout._window._entryParent;
        // Entries follow flow order. In the person's entry, the lowercase id becomes Anna in both
        // name and text, and the portrait is the person's.
        Assert.Equal(2, entries.childCount);
        Assert.Equal(new[] { "Breaking", "Protests downtown." }, Texts(entries.GetChild(0)));
        Assert.Equal(new[] { "Anna", "Anna lied about her job." }, Texts(entries.GetChild(1)));
        Assert.Same(PortraitManager.GetPortrait("anna"), entries.GetChild(1).GetComponentInChildren<UnityEngine.UI.Image>().sprite);

        // The fade shows the next episode's labels on an overlay. After 4.8 s in all, the
        // controller is on day index 1 with both dates one day on, and FadingToNextDay stays set
        // for one more second.
        logout._nextDayButton.onClick.Invoke();
        Assert.True(logout.FadingToNextDay);
        Engine.RunFor(1f);
        Assert.Equal("Episode 2", logout._episodeLabelTop.text);
        Assert.Equal("Day 2", logout._episodeLabelBottom.text);
        Assert.True(logout._logoutTransitionOverlay.IsActive);
        Engine.RunFor(3.8f);
        Assert.Equal(1, scene.Flow.CurrentFlowIndex);
        Assert.Equal("April 14, 2017", scene.Date._dateLabel.text);
        Assert.Equal("Apr 14\n2017", scene.Menu._dateLabel.text);
        Assert.False(logout._debriefingUI.activeSelf);
        Assert.True(scene.Header.activeSelf);
        Assert.True(logout.FadingToNextDay);
        Engine.RunFor(1f);
        Assert.False(logout.FadingToNextDay);
        Assert.True(logout._logoutToDebriefing.gameObject.activeSelf);

        logout.OpenDebriefingWindow();
        Engine.RunFor(1.5f);
        Assert.Equal("Summary Day 2", logout._summaryDayXLabel.text);
        Assert.Equal(0, logout._window._entryParent.childCount);
        // On the last day, the next-day button fades to the teaser and shows the second teaser
        // screen, while the flow index stays 1.
        logout._nextDayButton.onClick.Invoke();
        Assert.True(logout.FadingToTeaserScreen);
        Assert.True(scene.Teaser._teaserScreens[1].activeSelf);
        Assert.False(scene.Teaser._teaserScreens[0].activeSelf);
        Assert.Equal(1, scene.Flow.CurrentFlowIndex);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
