/*
 * Shows the details of one profile slot and its episode slots, lets the player pick an episode,
 * and starts the rewind and delete confirmations. SetCurrentProfileSlot fills the profile labels
 * and resets every episode slot, ending with an empty selection. Clicks on slots come back through
 * SetSelectedEpisode, which keeps the selection label and the load button in step. RewindSaveGame
 * and DeleteCurrentProfile pass the current slot to ProfileManager and then open a MenuPopUp.
 * SetCurrentProfileSlot must run before an episode is selected, because the load button check
 * reads the current slot's save.
 */
using Orwell.Saving;

using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ProfileOptionsWindow : MonoBehaviour
{
    /// <summary>
    /// Indexed by EpisodeIndex, which InitializeEpisodeSlots sets from child order, so the first
    /// child slot shows the first title.
    /// </summary>
    private static readonly string[] EPISODE_DESCR = new string[]{"Episode One: The Clocks were Striking Thirteen",
                                                                  "Episode Two: A Place where there is No Darkness",
                                                                  "Episode Three: Unperson",
                                                                  "Episode Four: Memory Hole",
                                                                  "Episode Five: Under the Spreading Chestnut Tree"};

    public static ProfileOptionsWindow Instance;

    UIProfileSlot _currentProfileSlot;

    UIEpisodeSlot[] _episodeSlots;
    public UIEpisodeSlot SelectedEpisode { get; private set; }

    public TextMeshProUGUI _selectedEpisodeLabel;

    public Button _loadEpisodeButton;

    public TextMeshProUGUI _profileNumber;
    public TextMeshProUGUI _profileName;
    public TextMeshProUGUI _profileDayOnDuty;
    public TextMeshProUGUI _profileOrwellID;
    public Image _profilePortrait;

    public GameObject _storyNotCompletedWarningLabel;


    void Awake()
    {
        // The first window to wake becomes Instance; later ones keep running but do not replace
        // it.
        if (Instance == null)
        {
            Instance = this;
        }

        InitializeEpisodeSlots();
    }

    void InitializeEpisodeSlots()
    {
        // Includes inactive children, so slots that are hidden at wake still get their index and
        // click handler.
        _episodeSlots = GetComponentsInChildren<UIEpisodeSlot>(true);
        if(_episodeSlots == null) {
            return;
        }

        for(int i = 0; i < _episodeSlots.Length; i++)
        {
            _episodeSlots[i].EpisodeIndex = i;
            _episodeSlots[i].SetClickEvent(SetSelectedEpisode);
        }
    }

    public void SetSelectedEpisode(UIEpisodeSlot episode)
    {
        // Only a different previous slot is shrunk, so clicking the selected slot again does not
        // shrink it. Passing null shrinks the old slot and clears the selection.
        if(SelectedEpisode != null && SelectedEpisode != episode) {
            SelectedEpisode.Shrink(true);
        }

        SelectedEpisode = episode;

        UpdateSelectedEpisodeLabel();
        UpdateLoadEpisodeButton();
    }

    void UpdateSelectedEpisodeLabel()
    {
        // Uses Unity's object-to-bool test, so a null or destroyed slot gives an empty label.
        _selectedEpisodeLabel.text = (SelectedEpisode) ? EPISODE_DESCR[SelectedEpisode.EpisodeIndex] : string.Empty;
    }

    void UpdateLoadEpisodeButton()
    {
        // Disabled when nothing is selected or when the save comes from a newer build than the
        // running one. The null check comes first, so no profile is read while nothing is
        // selected.
        _loadEpisodeButton.interactable = (SelectedEpisode != null) && !_currentProfileSlot.AttachedSaveGame.IsIncompatibleDueToNewerVersionThanCurrentBuild();
    }

    public void SetCurrentProfileSlot(UIProfileSlot profile)
    {
        _currentProfileSlot = profile;

        UpdateProfileUI();
    }

    void UpdateProfileUI()
    {
        int currentDay = _currentProfileSlot.AttachedSaveGame.GetCurrentDay();
        // The slot number follows a fixed zero, so slot 3 reads "Profile 03" and slot 12 reads
        // "Profile 012".
        _profileNumber.text = "Profile 0" + _currentProfileSlot.GetProfilSlotNumber().ToString();
        _profileName.text = _currentProfileSlot.AttachedSaveGame.PlayerName;


        Sprite profileSprite = SaveGameManager.GetPortrait(_currentProfileSlot.AttachedSaveGame);
        _profilePortrait.sprite = profileSprite;
        _profileDayOnDuty.text = "Days on duty: " + currentDay.ToString();
        _profileOrwellID.text = "Orwell-ID: " + UIProfileSlot.GetOrwellId(_currentProfileSlot.AttachedSaveGame.PlayerName);


        bool hasCompletedStoryOnce = SaveGameManager.HasStoryCompletedOnce();
        _storyNotCompletedWarningLabel.SetActive(!hasCompletedStoryOnce);

        for (int i = 0; i < _episodeSlots.Length; i++) {
            // Episodes count as played only if they come before the current day and the story has
            // been finished once. With day 3 and a finished story, slots 0, 1 and 2 are marked.
            _episodeSlots[i].SetEpisodeAlreadyPlayed(i < currentDay && hasCompletedStoryOnce);
            _episodeSlots[i].Shrink(false);
        }

        // Clears the selection after every slot is shrunk, which also empties the label and
        // disables the load button.
        SetSelectedEpisode(null);
    }

    public void RewindSaveGame()
    {
        // Without a selection, nothing is registered and no popup opens.
        if (SelectedEpisode == null) {
            return;
        }

        ProfileManager.Instance.SetProfileForRewinding(_currentProfileSlot);
        // Turns the zero-based index into a word for the title; index 1 gives "Load episode Two".
        string numberText = NumberToText(SelectedEpisode.EpisodeIndex);

        MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.RewindProfile,
            new MenuPopUp.PopUpStrings() {
                TitleText = "Load episode " + numberText,
                DialogueRow1Text = "Are you sure you want to load this Episode?",
                DialogueRow2Text = "All subsequent progress of this profile will be lost.",
                NoButtonText = "No, keep progress",
                YesButtonText = "Yes, load episode"
            },
            null,
            null);
    }

    /// <summary>
    /// Maps indexes 0 to 4 onto "One" to "Five"; any other number gives an empty string.
    /// </summary>
    public static string NumberToText(int number) {
        switch(number) {
            case 0:
                return "One";
            case 1:
                return "Two";
            case 2:
                return "Three";
            case 3:
                return "Four";
            case 4:
                return "Five";
            default:
                return string.Empty;
        }
    }

    public Sprite GetSelectedEpisodeImage()
    {
        if (SelectedEpisode == null) {
            return null;
        }

        return SelectedEpisode.GetEpisodeImage();
    }

    public void DeleteCurrentProfile()
    {
        // Registers the current slot with ProfileManager first. The popup then shows the player's
        // name and portrait and is given no callback.
        ProfileManager.Instance.SetProfileForDeletion(_currentProfileSlot);

        MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.DeleteProfile,
            new MenuPopUp.PopUpStrings() {
                TitleText = "Delete profile",
                DialogueRow1Text = "Are you sure you want to delete this profile?",
                DialogueRow2Text = _currentProfileSlot.AttachedSaveGame.PlayerName,
                NoButtonText = "No, keep profile",
                YesButtonText = "Yes, delete profile"
            },
            SaveGameManager.GetPortrait(_currentProfileSlot.AttachedSaveGame),
            (UnityAction)null);
    }
}
