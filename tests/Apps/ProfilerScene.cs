/*
 * Builds, in one Engine.Build, the objects that the profiler, chunk evaluation and drag tests rely
 * on. These are a save manager that doesn't load, a flow controller with an empty state
 * collection, flow events, the named sound clips, the grey-out and evaluation tools, the profiler
 * window with its presenters and Profile, the drag tools and the application manager. A single
 * frame afterwards lets them start. Helpers add persons and ready-to-drag chunks, make pointer
 * events, and read the log to tell which one-shot sounds have played.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Applications.Presenter.Animations;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// The objects of the game scene that the profiler, the chunk evaluation and the drag tools work
/// with, built as the scene holds them; prefabs wait below an inactive holder.
/// </summary>
internal class ProfilerScene
{
    public Profile Profile;
    public SwipeTabbedPresenter Window;
    public ProfilerProfilePresenter ProfilePresenter;
    public ProfilerRelationshipPresenter Graph;
    public DataChunkEvaluationToolPresenter Evaluation;
    public GreyOutTool GreyOut;
    public DragChunkTool DragChunks;
    public DragUpdateTool DragUpdates;
    public DataChunkDropArea DropArea;
    /// <summary>
    /// This holder is inactive, so every template parented to it stays inactive. Other tests put
    /// their own templates here too.
    /// </summary>
    public Transform Prefabs;

    public ProfilerScene()
    {
        Engine.Build(() =>
        {
            Prefabs = new GameObject("Prefabs").transform;
            // The holder is deactivated before anything is added, so none of the templates ever
            // becomes active.
            Prefabs.gameObject.SetActive(false);

            // Loading on start is turned off, so every test begins from an empty game state.
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>().LoadSaveGameOnStart = false;
            FlowData flowData = ScriptableObject.CreateInstance<FlowData>();
            flowData._states = ScriptableObject.CreateInstance<FlowStateCollectionObject>();
            new GameObject("Flow").AddComponent<FlowFSMController>()._flows.Add(flowData);
            FlowEventManager events = new GameObject("FlowEvents").AddComponent<FlowEventManager>();
            events._counter = Child("counter", events.transform);
            events._counterLabel = Add<TextMeshProUGUI>("label", events.transform);
            // These are the clips that Played looks for in the log.
            Sound("system_datachunk_apply", "system_datachunk_vanish", "drop_slot_correct", "main_menu_error");
            new GameObject("ChunkInfoWindowTool").AddComponent<ChunkInfoWindowTool>();
            GreyOut = SceneParts.GreyOut();
            Evaluation = SceneParts.Evaluation();
            BuildProfiler();
            BuildDragTools();
            new GameObject("Applications").AddComponent<ApplicationManager>();
        });
        // One frame lets the components built above run their startup before the test uses them.
        Engine.Frame();
    }

    private void BuildProfiler()
    {
        // The window holds two tabs: relationship at index 0 and profile at index 1. The profile
        // tab sits 1000 units to the right, its button is hidden, and the window starts closed.
        GameObject app = new GameObject("Profiler");
        Window = app.AddComponent<SwipeTabbedPresenter>();
        Window._window = Child("window", app.transform);
        Window._tabs = Child("tabs", Window._window.transform);
        Child("relationship tab", Window._tabs.transform);
        ((RectTransform)Child("profile tab", Window._tabs.transform).transform).anchoredPosition = new Vector2(1000f, 0f);
        // The buttons and notification icons use the same indexes as the tabs, which is why the
        // Profile takes icon 0 as its relationship notification.
        Window._tabButtons = new[] { Child("relationship button", app.transform), Child("profile button", app.transform) };
        Window._tabButtons[1].SetActive(false);
        Window._tabNotificationIcons = new[] { Child("relationship notification", app.transform), Child("profile notification", app.transform) };
        Window._window.SetActive(false);

        // Both presenters are components of the app object, but their content sits inside the
        // window.
        ProfilePresenter = app.AddComponent<ProfilerProfilePresenter>();
        BuildProfilePresenter(ProfilePresenter, Window._window.transform);
        Graph = app.AddComponent<ProfilerRelationshipPresenter>();
        BuildGraph(Graph, Window._window.transform);

        // The Profile is linked to the profile presenter, the two tab notifications and an app
        // icon with a badge and a blaze animator.
        Profile = app.AddComponent<Profile>();
        Profile.ProfilePresenter = ProfilePresenter;
        Profile._notificationRelationshipTab = Window._tabNotificationIcons[0];
        Profile._notificationProfileTab = Window._tabNotificationIcons[1];
        Profile._appIconPresenter = Add<AppIconPresenter>("icon", app.transform);
        Profile._appIconPresenter._notificationIcon = Child("badge", Profile._appIconPresenter.transform);
        Profile._appIconPresenter._newEventAnimator = Add<ToolIconAnimator>("blaze", Profile._appIconPresenter.transform);
        Profile._appIconPresenter._newEventAnimator._blaze = Add<Image>("blaze image", Profile._appIconPresenter._newEventAnimator.transform);

        // The chunk drop area lives inside the window, which is where DragAndDropTests drops
        // chunks.
        DropArea = Add<DataChunkDropArea>("drop area", Window._window.transform);
    }

    private void BuildProfilePresenter(ProfilerProfilePresenter presenter, Transform window)
    {
        presenter._unknownPersonLabel = Add<TextMeshProUGUI>("unknown", window);
        presenter._nameLabel = Add<TextMeshProUGUI>("name", window);
        presenter._fileNumberLabel = Add<TextMeshProUGUI>("file number", window);
        presenter._portrait = Add<Image>("portrait", window);
        presenter._portrait.gameObject.AddComponent<Button>();
        presenter._arrowButton = Child("arrow", window);
        presenter._arrowButton.AddComponent<Button>();
        presenter._profileImageContainer = Child("portraits", window).transform;
        presenter._gridScrollbarHandle = Add<Image>("handle", window);
        presenter._profileImageManager = Child("profile_image_manager", window);
        Child("profile_image_manager_bg", presenter._profileImageManager.transform);
        presenter._birthdayLabel = Add<TextMeshProUGUI>("birthday", window);
        presenter._residenceLabel = Add<TextMeshProUGUI>("residence", window);
        presenter._occupationLabel = Add<TextMeshProUGUI>("occupation", window);
        presenter._relationshipLabel = Add<TextMeshProUGUI>("relationship", window);
        presenter._currentCategoryLabel = Add<TextMeshProUGUI>("category", window);
        // There are seven icon and button slots, one for each category name listed below.
        presenter._dataCategoriesIcons = new Graphic[7];
        for (int i = 0; i < 7; i++)
        {
            Button button = Add<Button>("category button " + i, window);
            button.gameObject.AddComponent<Image>();
            presenter._dataCatagoriesButtons.Add(button);
            presenter._dataCategoriesIcons[i] = Add<Image>("category icon " + i, window);
        }
        presenter._dataCategoriesLine = Child("line", window);
        presenter._profilerNameHeader = Child("name header", window);
        presenter._profilerBaseCategoryHeader = Child("category header", window);
        GameObject scroll = Child("data scroll", window);
        scroll.AddComponent<ScrollRect>();
        // The entry parent is a child of an object carrying a ScrollRect.
        Set(presenter, "_personalDataUIParent", Child("data", scroll.transform));

        GameObject categories = Child("categories", Prefabs);
        ProfileCategories profileCategories = categories.AddComponent<ProfileCategories>();
        foreach (string category in new[] { "appearance", "background", "attitude", "activities", "aliases", "communication", "contacts" })
        {
            // Each category gets a child under the prefab and is assigned to the field named after
            // it, for example "appearance" to _appearanceGO.
            Set(profileCategories, "_" + category + "GO", Child(category, categories.transform));
        }
        presenter._categoriesPrefab = categories;

        // Each entry template has a text, a background, a new-entry marker and an UpdateDrag. Its
        // box child points back to that UpdateDrag, and DropUpdate in DragAndDropTests finds the
        // box through the entry's text.
        PersonDataEntry entry = Add<PersonDataEntry>("entry", Prefabs);
        entry._text = Add<TextMeshProUGUI>("text", entry.transform);
        entry._background = entry.gameObject.AddComponent<Image>();
        entry._newEntryIndicator = Child("new", entry.transform);
        entry._updateDrag = entry.gameObject.AddComponent<UpdateDrag>();
        Add<UpdateDragBox>("box", entry.transform).UpdateDrag = entry._updateDrag;
        presenter._dataEntryLabel = entry.gameObject;
    }

    private void BuildGraph(ProfilerRelationshipPresenter graph, Transform window)
    {
        // The graph's scroll rect carries an Image, whose raycastTarget ProfilerTests reads after
        // targeting. Nodes appear under its content child.
        graph._scrollRect = Add<ScrollRect>("graph", window);
        graph._scrollRect.gameObject.AddComponent<Image>();
        graph._scrollRect.content = (RectTransform)Child("content", graph._scrollRect.transform).transform;

        // The node and edge templates live under the prefab holder.
        ProfilerPersonNode node = Add<ProfilerPersonNode>("node", Prefabs);
        node._portrait = node.gameObject.AddComponent<Image>();
        node._nameLabel = Add<TextMeshProUGUI>("name", node.transform);
        node._button = node.gameObject.AddComponent<Button>();
        node._newPersonIndicator = Child("new", node.transform);
        node._targetIndicator = Child("target", node.transform);
        graph._personNodePrefab = node;
        graph._edgePrefab = Add<Image>("edge", Prefabs);
    }

    private void BuildDragTools()
    {
        // Both drag tools share one canvas, so the child count that DragAndDropTests checks covers
        // every dragged copy.
        Canvas canvas = new GameObject("DragCanvas").AddComponent<Canvas>();
        DragChunks = new GameObject("DragChunkTool").AddComponent<DragChunkTool>();
        DragChunks._dragCanvas = canvas;
        DragChunks._draggingNormalChunk = Child("dragged chunk", Prefabs);
        DragChunks._draggingConflictingChunk = Child("dragged conflicting chunk", Prefabs);

        DragUpdates = new GameObject("DragUpdateTool").AddComponent<DragUpdateTool>();
        DragUpdates._dragCanvas = canvas;
        DragUpdates._dragIconPrefab = Child("dragged update", Prefabs);
        DragUpdates._dropAreaMaskPrefab = Add<Image>("mask", Prefabs).gameObject;
    }

    public Person AddPerson(string id, string name, bool isTarget = false)
    {
        // The name is passed for both name arguments.
        return Person(id, name, name, isTarget);
    }

    /// <summary>
    /// An unlocked and discovered chunk whose state holds the updates; it lies under the pointer once
    /// its discovery animation is over.
    /// </summary>
    public ImageDataChunk Chunk(string id, params UpdateProfileState[] updates)
    {
        // The id is set before Initialize, and Unlock receives the state built from the updates.
        // Each call also advances the clock by 1 s, and later timings in a test count from that
        // point.
        NewDataChunkState state = ChunkState(id, updates);
        ImageDataChunk chunk = new GameObject(id).AddComponent<ImageDataChunk>();
        chunk.Id = id;
        chunk.Initialize();
        chunk.Unlock(state);
        chunk.FlagChunkAsDiscovered();
        Engine.RunFor(1f);
        return chunk;
    }

    public static PointerEventData Pointer()
    {
        // No event system is attached, and the pointer always reports the left button.
        return new PointerEventData(null) { button = PointerEventData.InputButton.Left };
    }

    public static bool Played(string clip)
    {
        // The comma after the clip name stops one name from matching a longer name that starts
        // with it. The match spans the whole log, so a sound counts if it played at any point
        // before the call.
        return Debug.Messages.Any(m => m.text.StartsWith("Playing oneshot audio") && m.text.Contains("clip: " + clip + ","));
    }
}
