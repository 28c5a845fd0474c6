/*
 * Builds a test double of the game scene's desktop in one Engine.Build: save manager, flow, audio,
 * cursor, world and portrait services, pop-up, commentary, evaluation, and a canvas holding the
 * Reader, Listener and Insider apps with their bookmark and document presenters, the in-game menu,
 * logout, teaser screens and the end-of-game animation. Components are wired by setting their
 * fields directly, and the parts tests reach are kept in public fields. Prefab objects are made
 * under the inactive Prefabs holder, so they stay inactive until instantiated. The build order
 * matters: Reader must exist before BuildEnd reads its website parent, and ApplicationManager is
 * created last with the Header made earlier.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// The game scene's desktop as the in-game menu, the logout and the end of the game use it, built
/// as the scene holds it (Start runs with the next frame); prefabs wait below an inactive holder.
/// </summary>
internal class DesktopScene
{
    public FlowFSMController Flow;
    public AudioPlayer Audio;
    public AtmoController Atmo;
    public MenuPopUp PopUp;
    public CommentaryPresenter Commentary;
    public IngameMenuTool Menu;
    public DateTool Date;
    public LogoutTool Logout;
    public TeaserScreenTool Teaser;
    public EndOfGameAnimation End;
    public Reader Reader;
    public Listener Listener;
    public Insider Insider;
    public GameObject Header;
    public Transform Prefabs;

    public DesktopScene(params FlowData[] days)
    {
        Engine.Build(() =>
        {
            // The holder is made and deactivated first, so everything later placed under it stays
            // inactive.
            Prefabs = new GameObject("Prefabs").transform;
            Prefabs.gameObject.SetActive(false);
            SaveGameManager saving = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            // Saving is switched off: nothing is loaded at start and nothing is written.
            saving.LoadSaveGameOnStart = false;
            saving.DontSaveGame = true;
            Flow = new GameObject("Flow").AddComponent<FlowFSMController>();
            // Each given day becomes one flow, and the same count sizes the teaser screens below.
            Flow._flows.AddRange(days);
            Audio = Sound("ingame_menu_open", "ingame_menu_close");
            Atmo = SceneParts.Atmo();
            new GameObject("Cursor").AddComponent<CursorController>();
            new GameObject("Demiurge").AddComponent<Demiurge>();
            new GameObject("Cosmos").AddComponent<Cosmos>();
            // The anonymous portrait is a blank sprite, so persons without a portrait still have
            // an image.
            new GameObject("Portraits").AddComponent<PortraitManager>()._anonymousPortrait = BlankSprite();
            new GameObject("Names").AddComponent<NameResolver>();
            PopUp = SceneParts.PopUp();
            BuildCommentary();
            GreyOut();
            Evaluation();
            GameObject canvas = new GameObject("Canvas");
            GameObject ui = Child("UI", canvas.transform);
            Header = Child("Header", ui.transform);
            Reader = Tabbed<Reader>("Reader", ui.transform);
            Reader._websitePresenter = Reader.gameObject.AddComponent<WebsitePresenter>();
            // The content parent sits under the app's WindowPresenter window; the cast needs Child
            // to give the object a RectTransform.
            Reader._websitePresenter._websiteParent = (RectTransform)Child("website content", Reader.GetComponent<WindowPresenter>()._window.transform).transform;
            Reader._bookmarkPresenter = Bookmarks<WebsiteBookmarkPresenter>(Reader);
            Listener = Tabbed<Listener>("Listener", ui.transform);
            Listener._chatBookmarkPresenter = Bookmarks<ChatBookmarkPresenter>(Listener);
            Insider = Tabbed<Insider>("Insider", ui.transform);
            Insider._bookmarkPresenter = Bookmarks<InsiderDocumentBookmarkPresenter>(Insider);
            // The Insider shows its documents through a second WebsitePresenter with its own
            // content parent.
            Insider._documentPresenter = Insider.gameObject.AddComponent<WebsitePresenter>();
            Insider._documentPresenter._websiteParent = (RectTransform)Child("insider content", Insider.GetComponent<WindowPresenter>()._window.transform).transform;
            BuildMenu(ui.transform);
            BuildLogout(ui.transform);
            Teaser = Add<TeaserScreenTool>("Teaser", canvas.transform);
            Teaser._teaserScreens = new GameObject[days.Length];
            for (int i = 0; i < days.Length; i++)
            {
                Teaser._teaserScreens[i] = Child("teaser " + i, Teaser.transform);
                // Every teaser screen starts inactive, so none shows before the teaser tool picks
                // one.
                Teaser._teaserScreens[i].SetActive(false);
            }
            // The teaser's main-menu button is a plain Button with no listener set here.
            Teaser._toMainMenuButton = Add<Button>("teaser button", Teaser.transform);
            BuildEnd(canvas, ui);
            new GameObject("Applications").AddComponent<ApplicationManager>()._gameHeaderUI = Header;
        });
    }

    private void BuildCommentary()
    {
        CommentaryTool tool = new GameObject("Commentary").AddComponent<CommentaryTool>();
        tool._overlay = Overlay("commentary overlay", tool.transform);
        // The presenter is read from the tool's object, not added, so it must already be there
        // once CommentaryTool is added.
        Commentary = tool.GetComponent<CommentaryPresenter>();
        Commentary._modalWindow = Child("modal", tool.transform);
        Commentary._modalButton = Commentary._modalWindow.AddComponent<Button>();
        // The modal window starts hidden, while the non-modal comment and the log stay active.
        Commentary._modalWindow.SetActive(false);
        Commentary._nonModalComment = Child("non modal", tool.transform);
        Commentary._log = Child("log", tool.transform);
    }

    private T Bookmarks<T>(App app) where T : BookmarkPresenter
    {
        T presenter = app.gameObject.AddComponent<T>();
        // Entries go under the first child of the app's tab bar, so Tabbed must have created at
        // least one tab.
        presenter._bookmarkParent = app.GetComponent<TabbedWindowPresenter>()._tabs.transform.GetChild(0);
        presenter._bookmarkPrefab = Add<BookmarkEntry>("bookmark", Prefabs);
        presenter._bookmarkPrefab._label = Add<TextMeshProUGUI>("label", presenter._bookmarkPrefab.transform);
        presenter._bookmarkPrefab._button = presenter._bookmarkPrefab.gameObject.AddComponent<Button>();
        presenter._bookmarkPrefab._notification = Child("notification", presenter._bookmarkPrefab.transform);
        // Three count labels, named "count 0" to "count 2", are made on the prefab.
        presenter._bookmarkPrefab._countLabels = new[] { 0, 1, 2 }.Select(i => Add<TextMeshProUGUI>("count " + i, presenter._bookmarkPrefab.transform)).ToArray();
        return presenter;
    }

    /// <summary>
    /// Builds a prefab entry with one TextMeshProUGUI child per label name, in order, then a
    /// "portrait" child holding T.
    /// </summary>
    private GameObject Entry<T>(string name, params string[] labels) where T : Component
    {
        GameObject entry = Child(name, Prefabs);
        foreach (string label in labels)
        {
            Add<TextMeshProUGUI>(label, entry.transform);
        }
        // The portrait is added after the labels, so child indices 0 and 1 are the first two
        // labels.
        Add<T>("portrait", entry.transform);
        return entry;
    }

    private void BuildMenu(Transform ui)
    {
        ContentImportPrefabs prefabs = new GameObject("ContentImportPrefabs").AddComponent<ContentImportPrefabs>();
        // Two objective prefabs are built, one for new and one for completed objectives, with the
        // same layout.
        foreach (bool completed in new[] { false, true })
        {
            GameObject entry = Entry<Image>(completed ? "completed objective" : "new objective", "header", "text");
            ObjectiveIngameMenuEntry objective = entry.AddComponent<ObjectiveIngameMenuEntry>();
            // Header and text are found by child index, relying on the label order passed to
            // Entry.
            objective._objectiveHeaderLabel = entry.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            objective._objectiveTextLabel = entry.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            // includeInactive is needed because the entry sits under the inactive Prefabs holder.
            objective._portrait = entry.GetComponentInChildren<Image>(true);
            if (completed) prefabs._completedObjectiveIngameMenuEntry = entry;
            else prefabs._newObjectiveIngameMenuEntry = entry;
        }

        Menu = Add<IngameMenuTool>("IngameMenu", ui);
        Menu._ingameMenuUI = Child("menu", Menu.transform);
        Menu._additionalIngameMenuOverlay = Overlay("menu overlay", Menu.transform);
        Menu._dateLabel = Add<TextMeshProUGUI>("date", Menu._ingameMenuUI.transform);
        Menu._newObjectiveParent = Child("new objectives", Menu._ingameMenuUI.transform).transform;
        // Each objective parent starts with a title child, so objective entries added later come
        // after it.
        Child("new objectives title", Menu._newObjectiveParent);
        Menu._completedObjectiveParent = Child("completed objectives", Menu._ingameMenuUI.transform).transform;
        Child("completed objectives title", Menu._completedObjectiveParent);
        Menu._toggleLogButton = Add<Button>("log button", ui);
        Menu._toggleLogButtonOrwellLogo = Add<Button>("logo button", ui);
        Menu._toggleLogButtonOrwellLogoIngameMenu = Add<Button>("menu logo button", Menu._ingameMenuUI.transform);
        Menu._toMainMenuButton = Add<Button>("to main menu", Menu._ingameMenuUI.transform);
        // The buttons' game objects are stored as well as the buttons themselves.
        Menu._toMainMenuButtonGO = Menu._toMainMenuButton.gameObject;
        Menu._quitButton = Add<Button>("quit", Menu._ingameMenuUI.transform);
        Menu._quitButtonGO = Menu._quitButton.gameObject;

        Date = Add<DateTool>("Date", ui);
        Date._dateLabel = Add<TextMeshProUGUI>("date", Date.transform);
        // The date label starts with fixed text.
        Date._dateLabel.text = "April 13, 2017";
    }

    private void BuildLogout(Transform ui)
    {
        Logout = Add<LogoutTool>("Logout", ui);
        Logout._debriefingUI = Child("debriefing", Logout.transform);
        // The debriefing window is a component on the debriefing object, and its entries go under
        // an "entries" child.
        Logout._window = Logout._debriefingUI.AddComponent<DebriefingWindow>();
        Logout._window._entryParent = Child("entries", Logout._debriefingUI.transform).transform;
        // The global entry's portrait slot holds only a RectTransform; the person entry has an
        // Image.
        Logout._window._globalEntryPrefab = Entry<RectTransform>("global entry", "headline", "text");
        Logout._window._personEntryPrefab = Entry<Image>("person entry", "name", "text");
        Logout._toMainMenuButton = Add<Button>("to main menu", Logout._debriefingUI.transform);
        Logout._toMainMenuLabel = Add<TextMeshProUGUI>("to main menu label", Logout._debriefingUI.transform);
        Logout._nextDayButton = Add<Button>("next day", Logout._debriefingUI.transform);
        Logout._summaryDayXLabel = Add<TextMeshProUGUI>("summary", Logout._debriefingUI.transform);
        Logout._logoutToDebriefing = Add<Button>("logout", ui);
        Logout._logoutTransitionOverlay = Overlay("transition", Logout.transform);
        Logout._episodeLabelOverlay = Add<FadeInOutAnimator>("episode", Logout.transform);
        // The episode overlay fades a single element: a CanvasGroup on its own object.
        Logout._episodeLabelOverlay.Elements = new Behaviour[] { Logout._episodeLabelOverlay.gameObject.AddComponent<CanvasGroup>() };
        Logout._episodeLabelTop = Add<TextMeshProUGUI>("episode top", Logout._episodeLabelOverlay.transform);
        Logout._episodeLabelBottom = Add<TextMeshProUGUI>("episode bottom", Logout._episodeLabelOverlay.transform);
        // The logout animation is kept under Prefabs as a prefab, not placed in the UI.
        Logout.LogoutButtonAnimationPrefab = Add<ScaleImageAnimation>("logout animation", Prefabs);
    }

    private void BuildEnd(GameObject canvas, GameObject ui)
    {
        End = canvas.AddComponent<EndOfGameAnimation>();
        End.TransitionOverlay = Overlay("end transition", canvas.transform);
        End.TransparentOverlay = Overlay("end transparent", canvas.transform);
        // This reads Reader's website parent, so BuildEnd has to run after the Reader is built.
        End.ReaderWebsiteContent = Reader._websitePresenter._websiteParent.gameObject;
        End.UIParent = ui;
        // The end animation gets its own EventSystem object, created here.
        End._eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        End.BackgroundImage = Add<Image>("background", canvas.transform);
        End.BackgroundImage.rectTransform.anchorMin = Vector2.zero;
        // Anchors 0 to 1 stretch the background over the whole canvas.
        End.BackgroundImage.rectTransform.anchorMax = Vector2.one;
        // The three end clips are 40 s, 5 s and 90 s long.
        End.StartMusic = Clip("start", 40f);
        End.BrokenLoop = Clip("broken loop", 5f);
        End.EndMusic = Clip("end", 90f);
        // Both curves are linear from (0, 0) to (1, 1), so scaling and fading follow time
        // directly.
        End.ScalingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        End.BackgroundFadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        End.OrwellLogo = Child("logo", canvas.transform);
        End.OSLogo = Add<Image>("os logo", canvas.transform).gameObject;
        End.SALogo = Add<Image>("sa logo", canvas.transform).gameObject;
        End.OrwellLogoStatic = Add<Image>("static logo", canvas.transform).gameObject;
        End.BWBackgroundImage = Add<Image>("bw background", canvas.transform);
        End.Credits = Child("credits", canvas.transform);
        // Credits get one child named "last line".
        Child("last line", End.Credits.transform);
        // Every logo, the black-and-white background and the credits start hidden.
        foreach (GameObject part in new[] { End.OrwellLogo, End.OSLogo, End.SALogo, End.OrwellLogoStatic, End.BWBackgroundImage.gameObject, End.Credits })
        {
            part.SetActive(false);
        }
    }
}
