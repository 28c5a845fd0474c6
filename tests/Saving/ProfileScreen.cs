/*
 * Builds a profile screen fixture for tests. One Engine.Build creates the save and mailing-list
 * managers, menu views, popup, logo, recruiter window, options window and four profile slots, plus
 * the profile manager wired to them. It also registers a scene whose builder adds the aptitude
 * test when that scene loads. All slots share the one options window, and the profile manager's
 * slot array is the same array the fixture exposes. Save and WriteProfiles prepare save files for
 * the tests.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static SceneParts;

/// <summary>
/// The main menu's profile screen as its scene holds it: the profile manager with every field its
/// wizard uses, four slots, the menu views, the popup, the options window and the managers beside.
/// </summary>
public class ProfileScreen
{
    public ProfileManager Profiles;
    public SaveGameManager Saves;
    public MainMenuScreenHandler Menu;
    public MenuPopUp PopUp;
    public MailChimpSubscriber MailingList;
    public ProfileOptionsWindow Options;
    public UIProfileSlot[] Slots;
    /// <summary>
    /// These arrays are filled by BuildAptitudeTest only when the aptitude test scene is loaded;
    /// until then both hold eight nulls.
    /// </summary>
    public FadeInOutAnimator[] TestSteps = new FadeInOutAnimator[8];
    public Website[] TestDocuments = new Website[8];

    /// <summary>
    /// The field's target graphic is an Image on the field itself, and its placeholder and text are
    /// TMP labels as children; the profile manager later uses both as TextMeshProUGUI.
    /// </summary>
    private static TMP_InputField InputField(string name, Transform parent)
    {
        TMP_InputField field = Add<TMP_InputField>(name, parent);
        field.targetGraphic = field.gameObject.AddComponent<Image>();
        field.placeholder = Add<TextMeshProUGUI>("Placeholder", field.transform);
        field.textComponent = Add<TextMeshProUGUI>("Text", field.transform);
        return field;
    }

    /// <summary>
    /// The mail server address is the only parameter and is handed to the mailing-list subscriber
    /// unchanged; list id and key are fixed test values.
    /// </summary>
    public static ProfileScreen Build(string mailServerUrl = "")
    {
        var screen = new ProfileScreen();
        Engine.Build(() =>
        {
            Sound();
            screen.Saves = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            screen.Saves.gameObject.AddComponent<SaveGameChanges>();
            screen.MailingList = new GameObject("MailChimp").AddComponent<MailChimpSubscriber>();
            screen.MailingList.ServerUrl = mailServerUrl;
            screen.MailingList.ListId = "newsletter";
            screen.MailingList.ApiKey = "key";

            Transform canvas = new GameObject("Canvas").transform;
            GameObject master = Child("Master", canvas);
            screen.Menu = Add<MainMenuScreenHandler>("MainMenu", canvas);
            screen.Menu.CreateProfile_Master = master;
            screen.Menu.ProfileView = View("ProfileView", master.transform);
            screen.Menu.CreateProfile_Step1 = View("Step1", master.transform);
            screen.Menu.CreateProfile_Step2 = View("Step2", master.transform);
            screen.Menu.CreateProfile_Step3 = View("Step3", master.transform);
            screen.Menu.CreateProfile_Complete_Loading = View("Loading", master.transform);
            screen.Menu.Settings = View("Settings", master.transform);
            // CreateProfile_Complete and CreateProfile_Complete_Loading refer to the same object,
            // which then gets a further fade animator.
            screen.Menu.CreateProfile_Complete = screen.Menu.CreateProfile_Complete_Loading.gameObject;
            screen.Menu.CreateProfile_Complete.AddComponent<FadeInOutAnimator>();

            screen.PopUp = SceneParts.PopUp(canvas);
            // The logo is a raw image with a video player and a logo player, and its static logo
            // is a separate image on the canvas; no clip is set here.
            Add<RawImage>("Logo", canvas).gameObject.AddComponent<VideoPlayer>().gameObject.AddComponent<LogoAnimationPlayer>().StaticLogo = Add<Image>("StaticLogo", canvas);
            // Only the recruiter window's confirm button is set.
            Add<RecruiterSelectionWindow>("RecruiterSelection", canvas)._confirmRecruiterSelectionButton = Add<Button>("Confirm", canvas);

            ProfileOptionsWindow options = screen.Options = Add<ProfileOptionsWindow>("ProfileOptions", canvas);
            // Five episode slots are children of the options window, each with a lock overlay
            // child.
            for (int i = 0; i < 5; i++)
            {
                UIEpisodeSlot episode = Add<UIEpisodeSlot>("Episode" + i, options.transform);
                episode.LockedOverlay = Child("Lock", episode.transform);
            }
            options._selectedEpisodeLabel = Add<TextMeshProUGUI>("Selected", options.transform);
            options._loadEpisodeButton = Add<Button>("Load", options.transform);
            options._profileNumber = Add<TextMeshProUGUI>("Number", options.transform);
            options._profileName = Add<TextMeshProUGUI>("Name", options.transform);
            options._profileDayOnDuty = Add<TextMeshProUGUI>("Day", options.transform);
            options._profileOrwellID = Add<TextMeshProUGUI>("Id", options.transform);
            options._profilePortrait = Add<Image>("Portrait", options.transform);
            options._storyNotCompletedWarningLabel = new GameObject("Warning");

            // The four profile slots sit under the profile view. Each keeps its name, day, id,
            // portrait and options button under its Info child, while the number label sits on the
            // slot beside Info and Empty.
            Transform slots = Child("Slots", screen.Menu.ProfileView.transform).transform;
            screen.Slots = Enumerable.Range(0, 4).Select(i =>
            {
                UIProfileSlot slot = Add<UIProfileSlot>("Slot" + i, slots);
                slot.ProfileInfo = Child("Info", slot.transform);
                slot.EmptySlotInfo = Child("Empty", slot.transform);
                slot.ProfileNumberLabel = Add<TextMeshProUGUI>("Number", slot.transform);
                slot.PlayerNameLabel = Add<TextMeshProUGUI>("Name", slot.ProfileInfo.transform);
                slot.DayOnDutyLabel = Add<TextMeshProUGUI>("Day", slot.ProfileInfo.transform);
                slot.OrwellIdLabel = Add<TextMeshProUGUI>("Id", slot.ProfileInfo.transform);
                slot.PortraitImage = Add<Image>("Portrait", slot.ProfileInfo.transform);
                slot.OptionsButton = Add<Button>("Options", slot.ProfileInfo.transform);
                // Every slot points to the one shared options window.
                slot.OptionsWindow = screen.Options;
                return slot;
            }).ToArray();

            ProfileManager p = screen.Profiles = Add<ProfileManager>("ProfileManager", canvas);
            // The manager gets the same array as Slots, so a change made through either reference
            // is seen through both.
            p.ProfileSlots = screen.Slots;
            p._eventSystemGO = new GameObject("EventSystem");
            p.Under16FadeAnimator = View("Under16", canvas);
            p.SlotsOccupiedLabel = Add<TextMeshProUGUI>("SlotsOccupied", canvas);
            p.NoProfilesFirstStartLabelsParent = new GameObject("FirstStartLabels");
            p.ProfilesExistLabelsParent = new GameObject("ProfilesExistLabels");
            p.MissingPortraitImage = Add<Image>("MissingPortrait", canvas);
            p.ProfileNameInputField = InputField("NameInput", canvas);
            p.ProfileEMailInputField = InputField("MailInput", canvas);
            // The name placeholder and input labels are taken from the name field's own children,
            // which InputField makes TMP labels, while the e-mail label is a separate object.
            p.ProfileNamePlaceholderLabel = (TextMeshProUGUI)p.ProfileNameInputField.placeholder;
            p.ProfileNameInputLabel = p.ProfileNameInputField.textComponent as TextMeshProUGUI;
            p.ProfileEMailInputLabel = Add<TextMeshProUGUI>("MailLabel", canvas);
            p.ProfileCreationErrorMsgLabel = Add<TextMeshProUGUI>("Error", canvas);
            p.ProfileLoadingStatusLabel = Add<TextMeshProUGUI>("Status", canvas);
            p.Step2ApplicantsLabel = Add<TextMeshProUGUI>("Applicants", canvas);
            p.Step2TitleLabel = Add<TextMeshProUGUI>("Step2Title", canvas);
            p.IsUnder16YearsToggle = Add<Toggle>("Under16", canvas);
            p.IsUnder16YearsLabel = Add<TextMeshProUGUI>("Under16Label", canvas);
            p.IsUnder16YearsNoteLabel = Add<TextMeshProUGUI>("Under16Note", canvas);
            p.TermsOfConditionToggle = Add<Toggle>("Terms", canvas);
            p.TOCLabel = Add<TextMeshProUGUI>("TermsLabel", canvas);
            // Cancel, Previous and Next sit under Master, the same parent as the wizard views.
            p.CancelProfileCreationButton = LabelledButton("Cancel", master.transform);
            p.PreviousStepButton = LabelledButton("Previous", master.transform);
            p.NextStepButton = LabelledButton("Next", master.transform);
            p.SavegameLoadingBar = Add<Image>("LoadingBar", canvas);
            p.ProfileLoadingAnimation = Add<LoadingScreenAnimation>("LoadingAnimation", canvas);
            // The loading animation gets an empty curve and an icon, but no finished image.
            p.ProfileLoadingAnimation.SpeedUpCurve = new AnimationCurve();
            p.ProfileLoadingAnimation.LoadingIcon = Add<Image>("Icon", p.ProfileLoadingAnimation.transform);

            p.PortraitSelector = Add<UIProfilePortraitSelection>("Portrait", canvas);
            p.PortraitSelector.PortraitDrawer = new GameObject("Drawer");
            // The drawer gets one child per UIProfilePortraitSelection.PORTRAIT_COUNT, each an
            // Image with a Button.
            for (int i = 0; i < UIProfilePortraitSelection.PORTRAIT_COUNT; i++)
            {
                Add<Image>("Portrait" + i, p.PortraitSelector.PortraitDrawer.transform).gameObject.AddComponent<Button>();
            }
        });
        // The aptitude test is not built here. The registered builder runs BuildAptitudeTest,
        // filling TestSteps and TestDocuments, only when a scene of that name is loaded.
        SceneManager.RegisterScene("AptitueTest", () => screen.BuildAptitudeTest());
        return screen;
    }

    /// <summary>
    /// The aptitude test's scene: the test with its eight steps, the documents of its pages and the
    /// flow that bookmarks them, and the applicant person.
    /// </summary>
    private void BuildAptitudeTest()
    {
        AptitudeTestScreenHandler test = Tabbed<AptitudeTestScreenHandler>("AptitudeTest");
        test._websitePresenter = test.gameObject.AddComponent<WebsitePresenter>();
        test._websitePresenter._websiteParent = Add<RectTransform>("Viewport");
        test.Profile = View("Profile", test.transform);
        OnlinePresence presence = new GameObject("AptitudeTestPages").AddComponent<OnlinePresence>();
        // Eight bookmark states with ids 100 to 107 are chained in order, each pointing at the
        // document of the same index. For i = 0 the view is named Step1 and set on the field
        // AptitudeTest_Step1, while its document and bookmark use apt0 and id 100.
        NewBookmarkState[] bookmarks = new NewBookmarkState[8];
        for (int i = 0; i < 8; i++)
        {
            TestSteps[i] = View("Step" + (i + 1), test.transform);
            Set(test, "AptitudeTest_Step" + (i + 1), TestSteps[i]);
            TestDocuments[i] = Add<Website>("apt" + i, presence.transform);
            TestDocuments[i]._id = "apt" + i;
            TestDocuments[i]._onlinePresence = presence;
            bookmarks[i] = FlowBuilder.State<NewBookmarkState>(100 + i);
            bookmarks[i]._documentId = "apt" + i;
            if (i > 0) FlowBuilder.Connect(bookmarks[i - 1], bookmarks[i]);
        }
        // Every step and the profile view start fully transparent; Append yields the eight steps
        // followed by the profile view without changing the array.
        foreach (FadeInOutAnimator view in TestSteps.Append(test.Profile))
        {
            view.GetComponent<CanvasGroup>().alpha = 0f;
        }
        // The bookmark chain goes into a flow built by FlowBuilder.Day with 0, which is added to
        // the controller's flows.
        new GameObject("Flow").AddComponent<FlowFSMController>()._flows.Add(FlowBuilder.Day(0, bookmarks));
        new GameObject("Applications").AddComponent<ApplicationManager>();
        Person("CHAR_TASK", "Applicant", "Applicant");
    }

    /// <summary>A save of the given player, played up to the given day.</summary>
    public static SaveGame Save(string playerName, int portrait = 1, int days = 1)
    {
        // Each of the first days entries of DayConditionMetCounts is set to 2. For example, days =
        // 3 sets indices 0, 1 and 2, and days = 0 leaves every count as created.
        var save = new SaveGame { PlayerName = playerName, PlayerPortrait = portrait };
        for (int i = 0; i < days; i++)
        {
            save.DayConditionMetCounts[i] = 2;
        }
        return save;
    }

    /// <summary>Writes the saves as the files profile1, profile2... through the save manager.</summary>
    public static void WriteProfiles(SaveGameManager manager, params SaveGame[] saves)
    {
        for (int i = 0; i < saves.Length; i++)
        {
            // Each file is named the default name plus a 1-based index, so the third save gets the
            // default name followed by 3. The manager's save name is overwritten on every pass and
            // keeps the last one afterwards.
            manager.SavingSaveGameName = SaveGameManager.SAVEGAME_DEFAULT_NAME + (i + 1);
            manager.SaveSessionToFile(false, saves[i], true);
        }
    }
}
