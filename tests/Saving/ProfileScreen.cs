using System.Linq;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    private static Button LabelledButton(string name, Transform parent)
    {
        Button button = Ui<Button>(name, parent);
        Ui<TextMeshProUGUI>("Label", button.transform);
        return button;
    }

    private static TMP_InputField InputField(string name, Transform parent)
    {
        TMP_InputField field = Ui<TMP_InputField>(name, parent);
        field.targetGraphic = field.gameObject.AddComponent<Image>();
        field.placeholder = Ui<TextMeshProUGUI>("Placeholder", field.transform);
        field.textComponent = Ui<TextMeshProUGUI>("Text", field.transform);
        return field;
    }

    private static FadeInOutAnimator View(string name, Transform parent)
    {
        FadeInOutAnimator view = Ui<FadeInOutAnimator>(name, parent);
        view.Elements = new Behaviour[] { view.gameObject.AddComponent<CanvasGroup>() };
        return view;
    }

    public static ProfileScreen Build(string mailServerUrl = "")
    {
        var screen = new ProfileScreen();
        Engine.Build(() =>
        {
            var audio = new GameObject("AudioPlayer");
            audio.AddComponent<AudioSource>();
            audio.AddComponent<AudioPlayer>();
            screen.Saves = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            screen.Saves.gameObject.AddComponent<SaveGameChanges>();
            screen.MailingList = new GameObject("MailChimp").AddComponent<MailChimpSubscriber>();
            screen.MailingList.ServerUrl = mailServerUrl;
            screen.MailingList.ListId = "newsletter";
            screen.MailingList.ApiKey = "key";

            Transform canvas = new GameObject("Canvas").transform;
            var master = new GameObject("Master");
            master.transform.SetParent(canvas);
            screen.Menu = Ui<MainMenuScreenHandler>("MainMenu", canvas);
            screen.Menu.CreateProfile_Master = master;
            screen.Menu.ProfileView = View("ProfileView", master.transform);
            screen.Menu.CreateProfile_Step1 = View("Step1", master.transform);
            screen.Menu.CreateProfile_Step2 = View("Step2", master.transform);
            screen.Menu.CreateProfile_Step3 = View("Step3", master.transform);
            screen.Menu.CreateProfile_Complete_Loading = View("Loading", master.transform);
            screen.Menu.Settings = View("Settings", master.transform);
            screen.Menu.CreateProfile_Complete = screen.Menu.CreateProfile_Complete_Loading.gameObject;
            screen.Menu.CreateProfile_Complete.AddComponent<FadeInOutAnimator>();

            screen.PopUp = Ui<MenuPopUp>("PopUp", canvas);
            screen.PopUp.Window = Ui<CanvasGroup>("Window", screen.PopUp.transform);
            Transform window = screen.PopUp.Window.transform;
            screen.PopUp.TitleLabel = Ui<TextMeshProUGUI>("Title", window);
            screen.PopUp.DialogueRow1Label = Ui<TextMeshProUGUI>("Row1", window);
            screen.PopUp.DialogueRow2Label = Ui<TextMeshProUGUI>("Row2", window);
            screen.PopUp.PopUpImage = Ui<Image>("Image", window);
            screen.PopUp.YesButton = LabelledButton("Yes", window);
            screen.PopUp.NoButton = LabelledButton("No", window);

            screen.Options = Ui<ProfileOptionsWindow>("ProfileOptions", canvas);
            for (int i = 0; i < 5; i++)
            {
                UIEpisodeSlot episode = Ui<UIEpisodeSlot>("Episode" + i, screen.Options.transform);
                episode.LockedOverlay = new GameObject("Lock");
                episode.LockedOverlay.transform.SetParent(episode.transform);
            }
            screen.Options._selectedEpisodeLabel = Ui<TextMeshProUGUI>("Selected", screen.Options.transform);
            screen.Options._loadEpisodeButton = Ui<Button>("Load", screen.Options.transform);
            screen.Options._profileNumber = Ui<TextMeshProUGUI>("Number", screen.Options.transform);
            screen.Options._profileName = Ui<TextMeshProUGUI>("Name", screen.Options.transform);
            screen.Options._profileDayOnDuty = Ui<TextMeshProUGUI>("Day", screen.Options.transform);
            screen.Options._profileOrwellID = Ui<TextMeshProUGUI>("Id", screen.Options.transform);
            screen.Options._profilePortrait = Ui<Image>("Portrait", screen.Options.transform);
            screen.Options._storyNotCompletedWarningLabel = new GameObject("Warning");

            Transform slots = new GameObject("Slots").transform;
            slots.SetParent(screen.Menu.ProfileView.transform);
            screen.Slots = Enumerable.Range(0, 4).Select(i =>
            {
                UIProfileSlot slot = Ui<UIProfileSlot>("Slot" + i, slots);
                slot.ProfileInfo = new GameObject("Info");
                slot.ProfileInfo.transform.SetParent(slot.transform);
                slot.EmptySlotInfo = new GameObject("Empty");
                slot.EmptySlotInfo.transform.SetParent(slot.transform);
                slot.ProfileNumberLabel = Ui<TextMeshProUGUI>("Number", slot.transform);
                slot.PlayerNameLabel = Ui<TextMeshProUGUI>("Name", slot.ProfileInfo.transform);
                slot.DayOnDutyLabel = Ui<TextMeshProUGUI>("Day", slot.ProfileInfo.transform);
                slot.OrwellIdLabel = Ui<TextMeshProUGUI>("Id", slot.ProfileInfo.transform);
                slot.PortraitImage = Ui<Image>("Portrait", slot.ProfileInfo.transform);
                slot.OptionsButton = Ui<Button>("Options", slot.ProfileInfo.transform);
                slot.OptionsWindow = screen.Options;
                return slot;
            }).ToArray();

            ProfileManager p = screen.Profiles = Ui<ProfileManager>("ProfileManager", canvas);
            p.ProfileSlots = screen.Slots;
            p._eventSystemGO = new GameObject("EventSystem");
            p.Under16FadeAnimator = View("Under16", canvas);
            p.SlotsOccupiedLabel = Ui<TextMeshProUGUI>("SlotsOccupied", canvas);
            p.NoProfilesFirstStartLabelsParent = new GameObject("FirstStartLabels");
            p.ProfilesExistLabelsParent = new GameObject("ProfilesExistLabels");
            p.MissingPortraitImage = Ui<Image>("MissingPortrait", canvas);
            p.ProfileNameInputField = InputField("NameInput", canvas);
            p.ProfileEMailInputField = InputField("MailInput", canvas);
            p.ProfileNamePlaceholderLabel = (TextMeshProUGUI)p.ProfileNameInputField.placeholder;
            p.ProfileNameInputLabel = p.ProfileNameInputField.textComponent as TextMeshProUGUI;
            p.ProfileEMailInputLabel = Ui<TextMeshProUGUI>("MailLabel", canvas);
            p.ProfileCreationErrorMsgLabel = Ui<TextMeshProUGUI>("Error", canvas);
            p.ProfileLoadingStatusLabel = Ui<TextMeshProUGUI>("Status", canvas);
            p.Step2ApplicantsLabel = Ui<TextMeshProUGUI>("Applicants", canvas);
            p.Step2TitleLabel = Ui<TextMeshProUGUI>("Step2Title", canvas);
            p.IsUnder16YearsToggle = Ui<Toggle>("Under16", canvas);
            p.IsUnder16YearsLabel = Ui<TextMeshProUGUI>("Under16Label", canvas);
            p.IsUnder16YearsNoteLabel = Ui<TextMeshProUGUI>("Under16Note", canvas);
            p.TermsOfConditionToggle = Ui<Toggle>("Terms", canvas);
            p.TOCLabel = Ui<TextMeshProUGUI>("TermsLabel", canvas);
            p.CancelProfileCreationButton = LabelledButton("Cancel", master.transform);
            p.PreviousStepButton = LabelledButton("Previous", master.transform);
            p.NextStepButton = LabelledButton("Next", master.transform);
            p.SavegameLoadingBar = Ui<Image>("LoadingBar", canvas);
            p.ProfileLoadingAnimation = Ui<LoadingScreenAnimation>("LoadingAnimation", canvas);
            p.ProfileLoadingAnimation.SpeedUpCurve = new AnimationCurve();
            p.ProfileLoadingAnimation.LoadingIcon = Ui<Image>("Icon", p.ProfileLoadingAnimation.transform);

            p.PortraitSelector = Ui<UIProfilePortraitSelection>("Portrait", canvas);
            p.PortraitSelector.PortraitDrawer = new GameObject("Drawer");
            for (int i = 0; i < UIProfilePortraitSelection.PORTRAIT_COUNT; i++)
            {
                Ui<Image>("Portrait" + i, p.PortraitSelector.PortraitDrawer.transform).gameObject.AddComponent<Button>();
            }
        });
        return screen;
    }

    /// <summary>A save of the given player, played up to the given day.</summary>
    public static SaveGame Save(string playerName, int portrait = 1, int days = 1)
    {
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
            manager.SavingSaveGameName = SaveGameManager.SAVEGAME_DEFAULT_NAME + (i + 1);
            manager.SaveSessionToFile(false, saves[i], true);
        }
    }
}
