/*
 * Checks that the application manager keeps at most one app open on each side of the desktop while
 * the Profile stays open alongside it. It also checks that the line presenter shows the line
 * object matching the app that is open, or its nothing-open object.
 */
using Orwell.Applications;
using Orwell.Applications.Presenter;
using UnityEngine;
using Xunit;
using static SceneParts;

public class ApplicationManagerTests : EngineTest
{
    [Fact]
    public void AnAppClosesTheOneOpenOnItsSideOfTheDesktopAndTheLinesFollow()
    {
        ProfilerScene scene = new ProfilerScene();
        Reader reader = null;
        Listener listener = null;
        AppLinePresenter lines = null;
        // Reader and Listener are tabbed apps. The line presenter gets one child per state, and
        // the tests read them through activeSelf.
        Engine.Build(() =>
        {
            reader = Tabbed<Reader>("Reader");
            listener = Tabbed<Listener>("Listener");
            lines = new GameObject("Lines").AddComponent<AppLinePresenter>();
            lines._nothingOpenTop = Child("nothing", lines.transform);
            lines._readerLines = Child("reader", lines.transform);
            lines._listenerLines = Child("listener", lines.transform);
            lines._insiderLines = Child("insider", lines.transform);
            new GameObject("Applications").AddComponent<ApplicationManager>();
        });
        // The manager is fetched only after Build, which is where it was created.
        ApplicationManager manager = ApplicationManager.GetInstance();

        // Profile and Reader open together. The Reader opens on its Content tab, which is tab
        // index 1.
        manager.OpenApplication(App.AppType.Profile);
        manager.OpenApplication(App.AppType.Reader, App.Tab.Content);
        Assert.True(manager.IsOpened(scene.Profile) && manager.IsOpened(reader));
        Assert.True(reader.GetComponent<TabbedWindowPresenter>().IsOpened(1));
        Assert.True(lines._readerLines.activeSelf);

        // Opening the Listener closes the Reader and hides its window, but leaves the Profile
        // open.
        manager.OpenApplication(App.AppType.Listener);
        Assert.False(manager.IsOpened(reader));
        Assert.False(reader.GetComponent<WindowPresenter>().IsWindowShown);
        Assert.True(manager.IsOpened(listener) && manager.IsOpened(scene.Profile));
        Assert.True(lines._listenerLines.activeSelf && !lines._readerLines.activeSelf);

        // Closing the Profile keeps the Listener's lines. Closing the Listener as well falls back
        // to the nothing-open lines.
        manager.CloseApplication(App.AppType.Profile);
        Assert.True(lines._listenerLines.activeSelf);
        manager.CloseApplication(App.AppType.Listener);
        Assert.True(lines._nothingOpenTop.activeSelf && !lines._listenerLines.activeSelf);
    }
}
