// The start of the game. The engine is a stand-in and scenes are not written, so this program does
// the host's part: it registers a builder for each scene the start needs (MainMenuLoader, and
// MainMenu with the profile screen's objects), loads the MainMenuLoader scene and runs frames until
// the main menu stands, with the game's log on the console.
//   --exhibition  the game's exhibition mode: the main menu creates a profile by itself; the run
//                 ends once its profileN.osg is written
//   --temp        saves, PlayerPrefs and the cloud folder in a temporary folder, kept between runs
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal static class Program
{
    private static ProfileManager _profiles;

    private static int Main(string[] args)
    {
        // Any argument other than the two flags ends the run with the usage text and exit code 2;
        // with no arguments the run uses the real home folder.
        if (args.Any(a => a != "--exhibition" && a != "--temp"))
        {
            Console.Error.WriteLine("usage: dotnet run --project example [-- --exhibition] [--temp]");
            return 2;
        }
        if (args.Contains("--exhibition"))
        {
            // Only the variable is set here; the exhibition branch further down is chosen by
            // GameConfiguration.IsExhibitionMode.
            Environment.SetEnvironmentVariable("GAME_EXHIBITION_MODE", "1");
        }
        // home stays null when HOME is unset, and then no Documents folder is created below.
        string home = Environment.GetEnvironmentVariable("HOME");
        if (args.Contains("--temp"))
        {
            // The folder name is fixed, so a later --temp run finds the saves, settings and cloud
            // files of the earlier one.
            home = Path.Combine(Path.GetTempPath(), "game-example");
            HostSettings.UseFolder(home);
            // HOME changes after HostSettings is pointed at the folder and before the save path is
            // looked up.
            Environment.SetEnvironmentVariable("HOME", home);
        }
        // the save code keeps profiles below the user's documents folder, which must exist
        if (Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Length == 0 && home != null)
        {
            // Runs only when the documents folder lookup gives an empty string; CreateDirectory
            // does nothing if home/Documents already exists.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
        }
        // Read after HOME and the Documents folder are settled; the same path is scanned for the
        // exhibition profile at the end.
        string saveFolder = SaveGameManager.GetDefaultLocalSavegamePath().FullName;
        Console.WriteLine("Profiles: " + saveFolder + "  PlayerPrefs: " + HostSettings.PlayerPrefsFolder + "  Cloud: " + HostSettings.SteamFolder);

        // Both builders are registered before the first load: only MainMenuLoader is loaded here,
        // and MainMenu is reached later while frames run.
        SceneManager.RegisterScene(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenuLoader), BuildMainMenuLoader);
        SceneManager.RegisterScene(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenu), BuildMainMenu);
        // Taken before loading starts, so at the end only profile files written during this run
        // count, not older ones already in the folder.
        DateTime start = DateTime.UtcNow;
        SceneManager.LoadScene(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenuLoader));

        // The menu counts as standing only once MainMenu is both the active scene and the only
        // loaded one, which excludes the moment when the loader scene is still loaded beside it;
        // the limit passed is 10.
        bool standing = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneManager.sceneCount == 1, 10f);
        // One more second of frames runs even when the wait failed, before the slots are read.
        Engine.RunFor(1f);
        // _profiles is set only by BuildMainMenu, so null here means the MainMenu builder never
        // ran; either failure gives exit code 1.
        if (!standing || _profiles == null)
        {
            Console.Error.WriteLine("The main menu did not come up.");
            return 1;
        }
        Console.WriteLine("Main menu:");
        foreach (UIProfileSlot slot in _profiles.ProfileSlots)
        {
            Console.WriteLine("  " + DescribeSlot(slot));
        }

        int result = 0;
        if (GameConfiguration.IsExhibitionMode())
        {
            // Each call rescans the folder for profile*.osg files last written at or after start
            // and returns the first, or null while there is none.
            Func<FileInfo> written = () => new DirectoryInfo(saveFolder).GetFiles("profile*.osg").FirstOrDefault(f => f.LastWriteTimeUtc >= start);
            // Frames keep running while this polls, with 120 as the limit; the message below
            // fetches the file again by a fresh scan.
            if (Engine.RunUntil(() => written() != null, 120f))
            {
                Console.WriteLine("Exhibition profile written: " + written().FullName);
            }
            else
            {
                Console.Error.WriteLine("No profile was written.");
                result = 1;
            }
        }
        // Reached with a result of 0, or 1 when no profile was written.
        Engine.Reset();
        return result;
    }

    private static string DescribeSlot(UIProfileSlot slot)
    {
        // A slot whose own object is inactive is reported as hidden before its save game is looked
        // at.
        if (!slot.gameObject.activeSelf)
        {
            return "(hidden)";
        }
        // A slot without an attached save game is empty; otherwise its four labels are read as the
        // slot's own code last filled them.
        if (slot.AttachedSaveGame == null)
        {
            return slot.ProfileNumberLabel.text + ": empty, click to create a profile";
        }
        return slot.ProfileNumberLabel.text + ": " + slot.PlayerNameLabel.text + ", " + slot.DayOnDutyLabel.text + ", ID " + slot.OrwellIdLabel.text;
    }

    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        // Every piece of the scenes is made this way: a new object with the given name under
        // parent, carrying the one component T, which is returned.
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    private static Button LabelledButton(string name, Transform parent)
    {
        Button button = Ui<Button>(name, parent);
        // The text sits on a child named Label, not on the button's own object.
        Ui<TextMeshProUGUI>("Label", button.transform);
        return button;
    }

    private static TMP_InputField InputField(string name, Transform parent)
    {
        TMP_InputField field = Ui<TMP_InputField>(name, parent);
        // The field's own object carries an Image as its target graphic; placeholder and text are
        // TextMeshProUGUI children, which BuildMainMenu relies on when it casts them back.
        field.targetGraphic = field.gameObject.AddComponent<Image>();
        field.placeholder = Ui<TextMeshProUGUI>("Placeholder", field.transform);
        field.textComponent = Ui<TextMeshProUGUI>("Text", field.transform);
        return field;
    }

    private static FadeInOutAnimator View(string name, Transform parent, bool open)
    {
        FadeInOutAnimator view = Ui<FadeInOutAnimator>(name, parent);
        // The view fades a CanvasGroup on its own object; open chooses whether it starts active.
        view.Elements = new Behaviour[] { view.gameObject.AddComponent<CanvasGroup>() };
        view.gameObject.SetActive(open);
        return view;
    }

    /// <summary>Missing art: a silent clip.</summary>
    private static AudioClip Silence(string name, float seconds)
    {
        // At 1000 samples per second on one channel, seconds times 1000 samples gives a clip of
        // that length: 0.5 s is 500 samples, 180 s is 180000.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    private static void BuildMainMenuLoader()
    {
        new GameObject("MainMenuSceneLoader").AddComponent<MainMenuSceneLoader>();
        new GameObject("LoadMainMenu").AddComponent<LoadMainMenu>();
    }

    private static void BuildMainMenu()
    {
        new GameObject("SteamManager").AddComponent<SteamManager>();
        new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        new GameObject("MailChimpSubscriber").AddComponent<MailChimpSubscriber>();
        new GameObject("Cursor").AddComponent<CursorController>();

        GameObject audio = new GameObject("AudioPlayer");
        audio.AddComponent<AudioSource>();
        AudioPlayer player = audio.AddComponent<AudioPlayer>();
        // Each public AudioClip field of AudioPlayer gets its own half-second silent clip named
        // after the field, so clip fields need no listing here.
        foreach (FieldInfo field in typeof(AudioPlayer).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(player, Silence(field.Name, 0.5f));
        }
        GameObject music = new GameObject("AtmoController");
        AtmoController atmo = music.AddComponent<AtmoController>();
        atmo._atmoSources = new AudioSource[2];
        // The stinger source sits on the controller's own object; the main theme sits on a child
        // that does not play on awake and holds a three-minute silent clip.
        atmo._stingerOrDocumentAudioSource = music.AddComponent<AudioSource>();
        atmo._mainThemeAudioSource = Ui<AudioSource>("MainTheme", music.transform);
        atmo._mainThemeAudioSource.playOnAwake = false;
        atmo._mainThemeAudioSource.clip = Silence("main_theme", 180f);
        atmo._musicClipsStingerAndAtmos = new AudioClip[0];
        atmo._atmoRestartTimings = new float[0];
        new GameObject("MainThemeStarter").AddComponent<MainThemeStarter>();

        Transform canvas = new GameObject("Canvas").transform;
        GameObject master = Ui<RectTransform>("CreateProfile_Master", canvas).gameObject;
        MainMenuScreenHandler menu = Ui<MainMenuScreenHandler>("MainMenuScreenHandler", canvas);
        // All the views are children of CreateProfile_Master, and only the profile view starts
        // active.
        menu.CreateProfile_Master = master;
        menu.ProfileView = View("ProfileView", master.transform, true);
        menu.CreateProfile_Step1 = View("CreateProfile_Step1", master.transform, false);
        menu.CreateProfile_Step2 = View("CreateProfile_Step2", master.transform, false);
        menu.CreateProfile_Step3 = View("CreateProfile_Step3", master.transform, false);
        menu.CreateProfile_Complete_Loading = View("CreateProfile_Complete_Loading", master.transform, false);
        menu.Settings = View("Settings", master.transform, false);
        // CreateProfile_Complete is the loading view's own object, so it carries two
        // FadeInOutAnimators: the view's, fading its CanvasGroup, and a second one fading only the
        // LoggingIn text.
        menu.CreateProfile_Complete = menu.CreateProfile_Complete_Loading.gameObject;
        FadeInOutAnimator loggingIn = menu.CreateProfile_Complete.AddComponent<FadeInOutAnimator>();
        loggingIn.Elements = new Behaviour[] { Ui<TextMeshProUGUI>("LoggingIn", menu.CreateProfile_Complete.transform) };

        MenuPopUp popUp = Ui<MenuPopUp>("MenuPopUp", canvas);
        popUp.Window = Ui<CanvasGroup>("Window", popUp.transform);
        popUp.TitleLabel = Ui<TextMeshProUGUI>("Title", popUp.Window.transform);
        popUp.DialogueRow1Label = Ui<TextMeshProUGUI>("Row1", popUp.Window.transform);
        popUp.DialogueRow2Label = Ui<TextMeshProUGUI>("Row2", popUp.Window.transform);
        popUp.PopUpImage = Ui<Image>("Image", popUp.Window.transform);
        popUp.YesButton = LabelledButton("Yes", popUp.Window.transform);
        popUp.NoButton = LabelledButton("No", popUp.Window.transform);

        // Also stored in _profiles, which Main uses to check that this builder ran and to list the
        // slots.
        ProfileManager p = _profiles = Ui<ProfileManager>("ProfileManager", canvas);
        Transform slots = Ui<RectTransform>("ProfileSlots", menu.ProfileView.transform);
        // Four slots, ProfileSlot0 to ProfileSlot3, under one container inside the profile view.
        p.ProfileSlots = Enumerable.Range(0, 4).Select(i => BuildSlot(i, slots)).ToArray();
        p._eventSystemGO = new GameObject("EventSystem");
        p.SlotsOccupiedLabel = Ui<TextMeshProUGUI>("SlotsOccupied", menu.ProfileView.transform);
        p.NoProfilesFirstStartLabelsParent = Ui<RectTransform>("FirstStartLabels", menu.ProfileView.transform).gameObject;
        p.ProfilesExistLabelsParent = Ui<RectTransform>("ProfilesExistLabels", menu.ProfileView.transform).gameObject;

        Transform step1 = menu.CreateProfile_Step1.transform;
        p.PortraitSelector = Ui<UIProfilePortraitSelection>("PortraitSelection", step1);
        p.PortraitSelector.PortraitDrawer = Ui<RectTransform>("PortraitDrawer", p.PortraitSelector.transform).gameObject;
        // One child per portrait in the drawer, each an Image with a Button on the same object.
        for (int i = 0; i < UIProfilePortraitSelection.PORTRAIT_COUNT; i++)
        {
            Ui<Image>("Portrait" + i, p.PortraitSelector.PortraitDrawer.transform).gameObject.AddComponent<Button>();
        }
        p.MissingPortraitImage = Ui<Image>("MissingPortrait", step1);
        p.ProfileNameInputField = InputField("NameInput", step1);
        p.ProfileNamePlaceholderLabel = (TextMeshProUGUI)p.ProfileNameInputField.placeholder;
        p.ProfileNameInputLabel = (TextMeshProUGUI)p.ProfileNameInputField.textComponent;

        Transform step2 = menu.CreateProfile_Step2.transform;
        p.Step2TitleLabel = Ui<TextMeshProUGUI>("Title", step2);
        p.Step2ApplicantsLabel = Ui<TextMeshProUGUI>("Applicants", step2);
        p.ProfileEMailInputField = InputField("EMailInput", step2);
        p.ProfileEMailInputLabel = Ui<TextMeshProUGUI>("EMailLabel", step2);
        p.IsUnder16YearsToggle = Ui<Toggle>("Under16Toggle", step2);
        p.IsUnder16YearsLabel = Ui<TextMeshProUGUI>("Under16Label", step2);
        p.IsUnder16YearsNoteLabel = Ui<TextMeshProUGUI>("Under16Note", step2);
        p.Under16FadeAnimator = Ui<FadeInOutAnimator>("Under16Fade", step2);
        // This animator fades the two under-16 labels, not its own object.
        p.Under16FadeAnimator.Elements = new Behaviour[] { p.IsUnder16YearsLabel, p.IsUnder16YearsNoteLabel };

        Transform step3 = menu.CreateProfile_Step3.transform;
        p.TermsOfConditionToggle = Ui<Toggle>("TermsToggle", step3);
        p.TOCLabel = Ui<TextMeshProUGUI>("TermsLabel", step3);

        // The error label and the three navigation buttons hang on the master, not on a step view,
        // so they stay active whichever step view is shown.
        p.ProfileCreationErrorMsgLabel = Ui<TextMeshProUGUI>("ErrorMessage", master.transform);
        p.CancelProfileCreationButton = LabelledButton("Cancel", master.transform);
        p.PreviousStepButton = LabelledButton("PreviousStep", master.transform);
        p.NextStepButton = LabelledButton("NextStep", master.transform);

        Transform loading = menu.CreateProfile_Complete.transform;
        p.ProfileLoadingStatusLabel = Ui<TextMeshProUGUI>("Status", loading);
        p.SavegameLoadingBar = Ui<Image>("LoadingBar", loading);
        LoadingScreenAnimation spinner = Ui<LoadingScreenAnimation>("LoadingAnimation", loading);
        spinner.LoadingIcon = Ui<Image>("Icon", spinner.transform);
        spinner.FinishedImage = Ui<Image>("Finished", spinner.transform);
        // The curve runs from 0.2 at time 0 to 1 at time 1, easing at both ends.
        spinner.SpeedUpCurve = AnimationCurve.EaseInOut(0f, 0.2f, 1f, 1f);
        p.ProfileLoadingAnimation = spinner;
    }

    private static UIProfileSlot BuildSlot(int index, Transform parent)
    {
        UIProfileSlot slot = Ui<UIProfileSlot>("ProfileSlot" + index, parent);
        slot.ProfileNumberLabel = Ui<TextMeshProUGUI>("Number", slot.transform);
        // ProfileInfo and EmptySlotInfo are siblings; the name, day, id, portrait and options
        // button all sit under ProfileInfo.
        slot.ProfileInfo = Ui<RectTransform>("ProfileInfo", slot.transform).gameObject;
        slot.EmptySlotInfo = Ui<RectTransform>("EmptySlotInfo", slot.transform).gameObject;
        slot.PlayerNameLabel = Ui<TextMeshProUGUI>("Name", slot.ProfileInfo.transform);
        slot.DayOnDutyLabel = Ui<TextMeshProUGUI>("DayOnDuty", slot.ProfileInfo.transform);
        slot.OrwellIdLabel = Ui<TextMeshProUGUI>("Id", slot.ProfileInfo.transform);
        slot.PortraitImage = Ui<Image>("Portrait", slot.ProfileInfo.transform);
        slot.OptionsButton = Ui<Button>("Options", slot.ProfileInfo.transform);
        return slot;
    }
}
