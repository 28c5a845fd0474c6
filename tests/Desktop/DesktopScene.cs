using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
    public GameObject Header;
    public Transform Prefabs;

    public DesktopScene(params FlowData[] days)
    {
        Engine.Build(() =>
        {
            Prefabs = new GameObject("Prefabs").transform;
            Prefabs.gameObject.SetActive(false);
            SaveGameManager saving = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            saving.LoadSaveGameOnStart = false;
            saving.DontSaveGame = true;
            Flow = new GameObject("Flow").AddComponent<FlowFSMController>();
            Flow._flows.AddRange(days);
            BuildSound();
            new GameObject("Cursor").AddComponent<CursorController>();
            new GameObject("Demiurge").AddComponent<Demiurge>();
            new GameObject("Cosmos").AddComponent<Cosmos>();
            new GameObject("Portraits").AddComponent<PortraitManager>()._anonymousPortrait = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            new GameObject("Names").AddComponent<NameResolver>();
            BuildPopUp();
            BuildCommentary();
            BuildEvaluation();
            GameObject canvas = new GameObject("Canvas");
            GameObject ui = Child("UI", canvas.transform);
            Header = Child("Header", ui.transform);
            Reader = BuildApp<Reader>("Reader", ui.transform);
            Reader._websitePresenter = Reader.gameObject.AddComponent<WebsitePresenter>();
            Reader._websitePresenter._websiteParent = (RectTransform)Child("website content", Reader.GetComponent<WindowPresenter>()._window.transform).transform;
            Reader._bookmarkPresenter = Bookmarks<WebsiteBookmarkPresenter>(Reader);
            Listener = BuildApp<Listener>("Listener", ui.transform);
            Insider insider = BuildApp<Insider>("Insider", ui.transform);
            insider._bookmarkPresenter = Bookmarks<InsiderDocumentBookmarkPresenter>(insider);
            BuildMenu(ui.transform);
            BuildLogout(ui.transform);
            Teaser = Add<TeaserScreenTool>("Teaser", canvas.transform);
            Teaser._teaserScreens = new GameObject[days.Length];
            for (int i = 0; i < days.Length; i++)
            {
                Teaser._teaserScreens[i] = Child("teaser " + i, Teaser.transform);
                Teaser._teaserScreens[i].SetActive(false);
            }
            Teaser._toMainMenuButton = Add<Button>("teaser button", Teaser.transform);
            BuildEnd(canvas, ui);
            new GameObject("Applications").AddComponent<ApplicationManager>()._gameHeaderUI = Header;
        });
    }

    public static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    private static Button LabelledButton(string name, Transform parent)
    {
        Button button = Add<Button>(name, parent);
        Add<TextMeshProUGUI>("label", button.transform);
        return button;
    }

    private static OverlayController Overlay(string name, Transform parent)
    {
        OverlayController controller = Add<OverlayController>(name, parent);
        controller._overlay = Add<Image>("overlay", controller.transform);
        controller._overlay.gameObject.SetActive(false);
        return controller;
    }

    private static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    private void BuildSound()
    {
        GameObject sound = new GameObject("Audio");
        sound.AddComponent<AudioSource>();
        Audio = sound.AddComponent<AudioPlayer>();
        Audio.ingame_menu_open = Clip("ingame_menu_open", 0.2f);
        Audio.ingame_menu_close = Clip("ingame_menu_close", 0.2f);

        GameObject music = new GameObject("Atmo");
        Atmo = music.AddComponent<AtmoController>();
        Atmo._atmoSources = new AudioSource[2];
        Atmo._stingerOrDocumentAudioSource = music.AddComponent<AudioSource>();
        Atmo._mainThemeAudioSource = Add<AudioSource>("theme", music.transform);
        Atmo._mainThemeAudioSource.playOnAwake = false;
        Atmo._mainThemeAudioSource.clip = Clip("theme", 120f);
        Atmo._musicClipsStingerAndAtmos = new AudioClip[12];
        Atmo._atmoRestartTimings = new float[12];
    }

    private void BuildPopUp()
    {
        PopUp = new GameObject("PopUp").AddComponent<MenuPopUp>();
        PopUp.Window = Add<CanvasGroup>("window", PopUp.transform);
        PopUp.TitleLabel = Add<TextMeshProUGUI>("title", PopUp.Window.transform);
        PopUp.DialogueRow1Label = Add<TextMeshProUGUI>("row 1", PopUp.Window.transform);
        PopUp.DialogueRow2Label = Add<TextMeshProUGUI>("row 2", PopUp.Window.transform);
        PopUp.PopUpImage = Add<Image>("image", PopUp.Window.transform);
        PopUp.YesButton = LabelledButton("yes", PopUp.Window.transform);
        PopUp.NoButton = LabelledButton("no", PopUp.Window.transform);
    }

    private void BuildCommentary()
    {
        CommentaryTool tool = new GameObject("Commentary").AddComponent<CommentaryTool>();
        tool._overlay = Overlay("commentary overlay", tool.transform);
        Commentary = tool.GetComponent<CommentaryPresenter>();
        Commentary._modalWindow = Child("modal", tool.transform);
        Commentary._modalButton = Commentary._modalWindow.AddComponent<Button>();
        Commentary._modalWindow.SetActive(false);
        Commentary._nonModalComment = Child("non modal", tool.transform);
        Commentary._log = Child("log", tool.transform);
    }

    private static void BuildEvaluation()
    {
        GreyOutTool greyOut = new GameObject("GreyOut").AddComponent<GreyOutTool>();
        greyOut._overlayControllerEverything = Overlay("everything", greyOut.transform);
        greyOut._overlayControllerEverythingButProfiler = Overlay("everything but profiler", greyOut.transform);
        greyOut._overlayControllerProfiler = Overlay("profiler", greyOut.transform);
        greyOut._overlayControllerProfilerTransparent = Overlay("profiler transparent", greyOut.transform);
        greyOut._overlayConntrollerAllButEvaluation = Overlay("everything but evaluation", greyOut.transform);

        GameObject tool = new GameObject("DataChunkEvaluation");
        DataChunkEvaluationToolPresenter evaluation = tool.AddComponent<DataChunkEvaluationToolPresenter>();
        tool.AddComponent<DataChunkEvaluationTool>();
        foreach (string overlay in new[] { "_wrongProfileScreen", "_conflictingDataChunkScreen", "_uploadDataChunkScreen",
            "_informationEvaluationScreen", "_resultingDocumentsOverlay", "_noResultingDocumentsOverlay" })
        {
            typeof(DataChunkEvaluationToolPresenter).GetField(overlay).SetValue(evaluation, Overlay(overlay, tool.transform));
        }
    }

    private static T BuildApp<T>(string name, Transform parent) where T : App
    {
        GameObject app = Child(name, parent);
        TabbedWindowPresenter window = app.AddComponent<TabbedWindowPresenter>();
        window._window = Child("window", app.transform);
        window._tabs = Child("tabs", window._window.transform);
        Child("bookmarks", window._tabs.transform);
        Child("content", window._tabs.transform);
        window._tabButtons = new[] { Child("bookmarks button", app.transform), Child("content button", app.transform) };
        window._tabNotificationIcons = new[] { Child("bookmarks badge", app.transform), Child("content badge", app.transform) };
        window._window.SetActive(false);
        return app.AddComponent<T>();
    }

    private T Bookmarks<T>(App app) where T : BookmarkPresenter
    {
        T presenter = app.gameObject.AddComponent<T>();
        presenter._bookmarkParent = app.GetComponent<TabbedWindowPresenter>()._tabs.transform.GetChild(0);
        presenter._bookmarkPrefab = Add<BookmarkEntry>("bookmark", Prefabs);
        presenter._bookmarkPrefab._label = Add<TextMeshProUGUI>("label", presenter._bookmarkPrefab.transform);
        presenter._bookmarkPrefab._button = presenter._bookmarkPrefab.gameObject.AddComponent<Button>();
        presenter._bookmarkPrefab._notification = Child("notification", presenter._bookmarkPrefab.transform);
        presenter._bookmarkPrefab._countLabels = new[] { 0, 1, 2 }.Select(i => Add<TextMeshProUGUI>("count " + i, presenter._bookmarkPrefab.transform)).ToArray();
        return presenter;
    }

    private GameObject Entry<T>(string name, params string[] labels) where T : Component
    {
        GameObject entry = Child(name, Prefabs);
        foreach (string label in labels)
        {
            Add<TextMeshProUGUI>(label, entry.transform);
        }
        Add<T>("portrait", entry.transform);
        return entry;
    }

    private void BuildMenu(Transform ui)
    {
        ContentImportPrefabs prefabs = new GameObject("ContentImportPrefabs").AddComponent<ContentImportPrefabs>();
        foreach (bool completed in new[] { false, true })
        {
            GameObject entry = Entry<Image>(completed ? "completed objective" : "new objective", "header", "text");
            ObjectiveIngameMenuEntry objective = entry.AddComponent<ObjectiveIngameMenuEntry>();
            objective._objectiveHeaderLabel = entry.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            objective._objectiveTextLabel = entry.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
            objective._portrait = entry.GetComponentInChildren<Image>(true);
            if (completed) prefabs._completedObjectiveIngameMenuEntry = entry;
            else prefabs._newObjectiveIngameMenuEntry = entry;
        }

        Menu = Add<IngameMenuTool>("IngameMenu", ui);
        Menu._ingameMenuUI = Child("menu", Menu.transform);
        Menu._additionalIngameMenuOverlay = Overlay("menu overlay", Menu.transform);
        Menu._dateLabel = Add<TextMeshProUGUI>("date", Menu._ingameMenuUI.transform);
        Menu._newObjectiveParent = Child("new objectives", Menu._ingameMenuUI.transform).transform;
        Child("new objectives title", Menu._newObjectiveParent);
        Menu._completedObjectiveParent = Child("completed objectives", Menu._ingameMenuUI.transform).transform;
        Child("completed objectives title", Menu._completedObjectiveParent);
        Menu._toggleLogButton = Add<Button>("log button", ui);
        Menu._toggleLogButtonOrwellLogo = Add<Button>("logo button", ui);
        Menu._toggleLogButtonOrwellLogoIngameMenu = Add<Button>("menu logo button", Menu._ingameMenuUI.transform);
        Menu._toMainMenuButton = Add<Button>("to main menu", Menu._ingameMenuUI.transform);
        Menu._toMainMenuButtonGO = Menu._toMainMenuButton.gameObject;
        Menu._quitButton = Add<Button>("quit", Menu._ingameMenuUI.transform);
        Menu._quitButtonGO = Menu._quitButton.gameObject;

        Date = Add<DateTool>("Date", ui);
        Date._dateLabel = Add<TextMeshProUGUI>("date", Date.transform);
        Date._dateLabel.text = "April 13, 2017";
    }

    private void BuildLogout(Transform ui)
    {
        Logout = Add<LogoutTool>("Logout", ui);
        Logout._debriefingUI = Child("debriefing", Logout.transform);
        Logout._window = Logout._debriefingUI.AddComponent<DebriefingWindow>();
        Logout._window._entryParent = Child("entries", Logout._debriefingUI.transform).transform;
        Logout._window._globalEntryPrefab = Entry<RectTransform>("global entry", "headline", "text");
        Logout._window._personEntryPrefab = Entry<Image>("person entry", "name", "text");
        Logout._toMainMenuButton = Add<Button>("to main menu", Logout._debriefingUI.transform);
        Logout._toMainMenuLabel = Add<TextMeshProUGUI>("to main menu label", Logout._debriefingUI.transform);
        Logout._nextDayButton = Add<Button>("next day", Logout._debriefingUI.transform);
        Logout._summaryDayXLabel = Add<TextMeshProUGUI>("summary", Logout._debriefingUI.transform);
        Logout._logoutToDebriefing = Add<Button>("logout", ui);
        Logout._logoutTransitionOverlay = Overlay("transition", Logout.transform);
        Logout._episodeLabelOverlay = Add<FadeInOutAnimator>("episode", Logout.transform);
        Logout._episodeLabelOverlay.Elements = new Behaviour[] { Logout._episodeLabelOverlay.gameObject.AddComponent<CanvasGroup>() };
        Logout._episodeLabelTop = Add<TextMeshProUGUI>("episode top", Logout._episodeLabelOverlay.transform);
        Logout._episodeLabelBottom = Add<TextMeshProUGUI>("episode bottom", Logout._episodeLabelOverlay.transform);
        Logout.LogoutButtonAnimationPrefab = Add<ScaleImageAnimation>("logout animation", Prefabs);
    }

    private void BuildEnd(GameObject canvas, GameObject ui)
    {
        End = canvas.AddComponent<EndOfGameAnimation>();
        End.TransitionOverlay = Overlay("end transition", canvas.transform);
        End.TransparentOverlay = Overlay("end transparent", canvas.transform);
        End.ReaderWebsiteContent = Reader._websitePresenter._websiteParent.gameObject;
        End.UIParent = ui;
        End._eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        End.BackgroundImage = Add<Image>("background", canvas.transform);
        End.BackgroundImage.rectTransform.anchorMin = Vector2.zero;
        End.BackgroundImage.rectTransform.anchorMax = Vector2.one;
        End.StartMusic = Clip("start", 40f);
        End.BrokenLoop = Clip("broken loop", 5f);
        End.EndMusic = Clip("end", 90f);
        End.ScalingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        End.BackgroundFadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        End.OrwellLogo = Child("logo", canvas.transform);
        End.OSLogo = Add<Image>("os logo", canvas.transform).gameObject;
        End.SALogo = Add<Image>("sa logo", canvas.transform).gameObject;
        End.OrwellLogoStatic = Add<Image>("static logo", canvas.transform).gameObject;
        End.BWBackgroundImage = Add<Image>("bw background", canvas.transform);
        End.Credits = Child("credits", canvas.transform);
        Child("last line", End.Credits.transform);
        foreach (GameObject part in new[] { End.OrwellLogo, End.OSLogo, End.SALogo, End.OrwellLogoStatic, End.BWBackgroundImage.gameObject, End.Credits })
        {
            part.SetActive(false);
        }
    }
}
