/*
 * Builds in code the game objects that the tests' scenes would otherwise load: each helper creates
 * a named object, adds the component under test and fills the serialized fields that component
 * reads, mostly with child objects made through Child and Add. Set writes fields by reflection.
 * Some helpers also touch global state: Person registers with the Cosmos instance, and Reader
 * creates an ApplicationManager and an audio player besides the app itself. Update and ChunkState
 * link profile updates and their chunk state in both directions.
 */
using System.Linq;
using System.Reflection;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parts that the tests' scenes share, built as a scene holds them.
/// </summary>
public static class SceneParts
{
    public static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps the local position, rotation and scale it
        // was created with instead of being adjusted to hold its world placement; a null parent
        // leaves it at the scene root.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Without a parent the new object is a root of the scene.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    public static void Set(object target, string field, object value)
    {
        // The field is looked up on the runtime type, public or not; GetField returns null for a
        // name it can't find, so a wrong name throws at SetValue.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public static Button LabelledButton(string name, Transform parent)
    {
        Button button = Add<Button>(name, parent);
        // The label sits on a child object beneath the button.
        Add<TextMeshProUGUI>("label", button.transform);
        return button;
    }

    public static OverlayController Overlay(string name, Transform parent = null)
    {
        OverlayController controller = Add<OverlayController>(name, parent);
        controller._overlay = Add<Image>("overlay", controller.transform);
        // The overlay image is created inactive, so every overlay starts hidden.
        controller._overlay.gameObject.SetActive(false);
        return controller;
    }

    public static FadeInOutAnimator View(string name, Transform parent)
    {
        FadeInOutAnimator view = Add<FadeInOutAnimator>(name, parent);
        // The canvas group on the view's own object is the only element given to the animator.
        view.Elements = new Behaviour[] { view.gameObject.AddComponent<CanvasGroup>() };
        return view;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // The clip is mono at 1000 samples a second, so the sample count is seconds times 1000:
        // 0.5 gives 500 samples and 120 gives 120000; the cast drops any fraction of a
        // millisecond.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    public static Sprite BlankSprite()
    {
        // A 2 by 2 texture with the pivot at its lower left corner.
        return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
    }

    /// <summary>The audio player, with a clip of half a second named after each of the given fields.</summary>
    public static AudioPlayer Sound(params string[] clips)
    {
        // The audio source comes first on a root object named Audio, and the player is added to
        // that same object.
        AudioPlayer player = Add<AudioSource>("Audio").gameObject.AddComponent<AudioPlayer>();
        foreach (string clip in clips)
        {
            // Each name serves as both the field set and the clip's name, so Sound("click") would
            // put a 500-sample clip called click into the field click.
            Set(player, clip, Clip(clip, 0.5f));
        }
        return player;
    }

    /// <summary>The music controller with the clips of its pieces (12 empty ones by default).</summary>
    public static AtmoController Atmo(AudioClip[] clips = null)
    {
        AtmoController atmo = Add<AtmoController>("Atmo");
        // Both atmo source slots are left null.
        atmo._atmoSources = new AudioSource[2];
        atmo._stingerOrDocumentAudioSource = atmo.gameObject.AddComponent<AudioSource>();
        atmo._mainThemeAudioSource = Add<AudioSource>("theme", atmo.transform);
        // Turning off playOnAwake keeps the theme from starting when the object is created.
        atmo._mainThemeAudioSource.playOnAwake = false;
        atmo._mainThemeAudioSource.clip = Clip("theme", 120f);
        // Without clips the array has 12 null entries.
        atmo._musicClipsStingerAndAtmos = clips ?? new AudioClip[12];
        // One restart timing of 8 per clip keeps both arrays the same length: 12 by default, or
        // the length of the clips passed in.
        atmo._atmoRestartTimings = Enumerable.Repeat(8f, atmo._musicClipsStingerAndAtmos.Length).ToArray();
        return atmo;
    }

    public static MenuPopUp PopUp(Transform parent = null)
    {
        MenuPopUp popUp = Add<MenuPopUp>("PopUp", parent);
        // Title, rows, image and buttons all sit beneath the window's canvas group rather than on
        // the pop-up object.
        popUp.Window = Add<CanvasGroup>("window", popUp.transform);
        Transform window = popUp.Window.transform;
        popUp.TitleLabel = Add<TextMeshProUGUI>("title", window);
        popUp.DialogueRow1Label = Add<TextMeshProUGUI>("row 1", window);
        popUp.DialogueRow2Label = Add<TextMeshProUGUI>("row 2", window);
        popUp.PopUpImage = Add<Image>("image", window);
        popUp.YesButton = LabelledButton("yes", window);
        popUp.NoButton = LabelledButton("no", window);
        return popUp;
    }

    public static GreyOutTool GreyOut()
    {
        GreyOutTool greyOut = Add<GreyOutTool>("GreyOut");
        Transform t = greyOut.transform;
        // Each of the five overlays is a separate hidden child of the tool.
        greyOut._overlayControllerEverything = Overlay("everything", t);
        greyOut._overlayControllerEverythingButProfiler = Overlay("everything but profiler", t);
        greyOut._overlayControllerProfiler = Overlay("profiler", t);
        greyOut._overlayControllerProfilerTransparent = Overlay("profiler transparent", t);
        greyOut._overlayConntrollerAllButEvaluation = Overlay("everything but evaluation", t);
        return greyOut;
    }

    public static DataChunkEvaluationToolPresenter Evaluation()
    {
        DataChunkEvaluationToolPresenter evaluation = Add<DataChunkEvaluationToolPresenter>("DataChunkEvaluation");
        // The tool component shares the presenter's object.
        evaluation.gameObject.AddComponent<DataChunkEvaluationTool>();
        Transform t = evaluation.transform;
        evaluation._wrongProfileScreen = Overlay("wrong profile", t);
        evaluation._conflictingDataChunkScreen = Overlay("conflicting", t);
        evaluation._uploadDataChunkScreen = Overlay("upload", t);
        evaluation._informationEvaluationScreen = Overlay("evaluation", t);
        // The icon is a bare transform with no component of its own.
        evaluation._innerIcon = Child("icon", t).transform;
        evaluation._searchingForDocumentsOverlay = Overlay("searching", t);
        evaluation._resultingDocumentsOverlay = Overlay("results", t);
        evaluation._noResultingDocumentsOverlay = Overlay("no results", t);
        evaluation._resultNumberLabel = Add<TextMeshProUGUI>("result number", t);
        evaluation._resultLabel = Add<TextMeshProUGUI>("result", t);
        evaluation._submitDataOverlay = Overlay("submit", t);
        return evaluation;
    }

    /// <summary>A component on a hidden tabbed window of a bookmarks and a content tab.</summary>
    public static T Tabbed<T>(string name, Transform parent = null) where T : Component
    {
        GameObject app = Child(name, parent);
        TabbedWindowPresenter window = app.AddComponent<TabbedWindowPresenter>();
        // The tabs container sits inside the window, so both tabs hide and show with it.
        window._window = Child("window", app.transform);
        window._tabs = Child("tabs", window._window.transform);
        Child("bookmarks", window._tabs.transform);
        Child("content", window._tabs.transform);
        // Buttons and badges keep the tab order: index 0 is the bookmarks tab and index 1 the
        // content tab.
        window._tabButtons = new[] { Child("bookmarks button", app.transform), Child("content button", app.transform) };
        window._tabNotificationIcons = new[] { Child("bookmarks badge", app.transform), Child("content badge", app.transform) };
        // The window is hidden before T is added, so T starts on an app whose window is already
        // inactive.
        window._window.SetActive(false);
        return app.AddComponent<T>();
    }

    /// <summary>The reader app with its bookmarks and its sound, found by the app manager.</summary>
    public static Reader Reader()
    {
        // The application manager is created before the app it is meant to find.
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        Sound();
        Reader reader = Tabbed<Reader>("Reader");
        reader._websitePresenter = reader.gameObject.AddComponent<WebsitePresenter>();
        reader._websitePresenter._websiteParent = (RectTransform)Child("website content", reader.transform).transform;
        // The loading bar is a root object outside the reader's hierarchy.
        reader._websitePresenter._loadingBar = new GameObject("bar").AddComponent<AssetLoadingBar>();
        reader._bookmarkPresenter = reader.gameObject.AddComponent<WebsiteBookmarkPresenter>();
        // Bookmark entries are parented straight to the reader object, so tests find an entry with
        // reader.transform.Find and the bookmarked document's id.
        reader._bookmarkPresenter._bookmarkParent = reader.transform;
        BookmarkEntry bookmark = reader._bookmarkPresenter._bookmarkPrefab = Add<BookmarkEntry>("bookmark");
        bookmark._label = Add<TextMeshProUGUI>("label", bookmark.transform);
        bookmark._button = bookmark.gameObject.AddComponent<Button>();
        bookmark._notification = Child("notification", bookmark.transform);
        // Three count labels named count 0 to count 2, all children of the bookmark prefab.
        bookmark._countLabels = new[] { 0, 1, 2 }.Select(i => Add<TextMeshProUGUI>("count " + i, bookmark.transform)).ToArray();
        return reader;
    }

    public static Person Person(string id, string name, string knownName, bool isTarget = false)
    {
        // The id also appears in the fourth argument with an F- prefix, so id CHAR_A gives
        // F-CHAR_A, and the next five arguments are empty strings; adding the person to Cosmos
        // makes it reachable by id.
        Person person = new Person(id, name, knownName, "F-" + id, "", "", "", "", "", isTarget);
        Cosmos.GetInstance().Add(person);
        return person;
    }

    /// <summary>A profile update of a chunk state of its own.</summary>
    public static UpdateProfileState Update(long id, string personId, Person.BaseData field, string text, params UpdateProfileState[] removes)
    {
        UpdateProfileState update = ScriptableObject.CreateInstance<UpdateProfileState>();
        update._objectId = id;
        update._personId = personId;
        update._field = field;
        update._text = text;
        // With no removes the list stays as it was.
        update._removesProfileUpdates.AddRange(removes);
        // Wraps the update in a chunk state of its own named CHUNK_ plus the id, so id 11 gives
        // CHUNK_11; a later ChunkState call that takes this update resets its parent to that newer
        // state.
        ChunkState("CHUNK_" + id, update);
        return update;
    }

    public static NewDataChunkState ChunkState(string chunkId, params UpdateProfileState[] updates)
    {
        NewDataChunkState state = ScriptableObject.CreateInstance<NewDataChunkState>();
        state._chunkId = chunkId;
        state._profileUpdates.AddRange(updates);
        foreach (UpdateProfileState update in updates)
        {
            // Each update points back to the state that holds it, and the last ChunkState call
            // made with an update wins.
            update._parentChunkState = state;
        }
        return state;
    }
}
