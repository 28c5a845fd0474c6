/*
 * Lets the player pick a recruiter from the save games found under ProductManager.KEEPING_AN_EYE,
 * or pick no recruiter, using episode slots as the choices. Slot i shows save i, and the slot
 * right after the shown saves is the anonymous option, so a selected slot's EpisodeIndex maps
 * straight into the save list. OnOpened fills the slots and resets the selection. The static
 * _initialized flag stops later openings from doing this again until
 * ResetAllElementsUsedDuringProfileCreation clears it. Selection changes come back through
 * SetSelectedEpisode, which refreshes the name labels, the confirm button and the warning.
 */
using System.Collections.Generic;

using Orwell.Saving;

using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class RecruiterSelectionWindow : MonoBehaviour
{
    public static RecruiterSelectionWindow Instance = null;

    UIProfileSlot _currentProfileSlot;

    UIEpisodeSlot[] _recruiterSlots;
    public UIEpisodeSlot SelectedRecruiter { get; private set; }

    public TextMeshProUGUI _recruiterNameLabel;
    public TextMeshProUGUI _recruiterIdLabel;

    public GameObject _recruiterInfoParent;
    public GameObject _recruiterAvailableLabel;
    public GameObject _noRecruiterAvailableLabel;

    public Button _confirmRecruiterSelectionButton;
    public GameObject _noRecruiterSelectedWarning;

    List<SaveGame> _recruiterSaveGames;
    /// <summary>
    /// Belongs to the instance and is never cleared, so each window reads the save list once, even
    /// after the static flag is reset.
    /// </summary>
    bool _savegamesInitialized;
    bool _isRecruiterSavegameAvailable;

    /// <summary>
    /// Static, so every window shares it and it outlives any one instance.
    /// </summary>
    static bool _initialized;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        GetEpisodeSlots();
    }

    void GetEpisodeSlots()
    {
        _recruiterSlots = GetComponentsInChildren<UIEpisodeSlot>(true);
        if(_recruiterSlots == null) {
            return;
        }

        for(int i = 0; i < _recruiterSlots.Length; i++)
        {
            _recruiterSlots[i].EpisodeIndex = i;
            // Every slot is marked as already played, unlike the episode list, where this depends
            // on the profile's progress.
            _recruiterSlots[i].SetEpisodeAlreadyPlayed(true);
            _recruiterSlots[i].SetClickEvent(SetSelectedEpisode);
        }
    }

    void SetSaveGamesToSlots() {
        if(_savegamesInitialized) {
            return;
        }

        _recruiterSaveGames = SaveGameManager.Instance.GetAllSaveGamesWithPath(ProductManager.KEEPING_AN_EYE);

        int numSaveGames = _recruiterSaveGames.Count;
        int numSlots = _recruiterSlots.Length - 1; //minus one since the last slot is always reserved for not chosing a profile

        // Only slots with a matching save are shown here; the block below handles slots past the
        // save count. With 4 slots and 5 saves, saves 3 and 4 get no slot.
        for(int i = 0; i < numSlots; i++) {
            if(i < numSaveGames) {
                Debug.LogErrorFormat("Found recruiter savegames named '{0}'",  _recruiterSaveGames[i].PlayerName);
                UIEpisodeSlot episodeSlot = _recruiterSlots[i];
                episodeSlot.gameObject.SetActive(true);

                Sprite portrait = SaveGameManager.GetPortrait(_recruiterSaveGames[i]);
                if (portrait != null) {
                    // A missing portrait leaves the slot's current sprite in place.
                    episodeSlot.gameObject.GetComponent<Image>().sprite = portrait;
                }
            }
        }

        // Shows the no-recruiter slot just after the last shown save and hides every slot after
        // it, so the option sits at index numSaveGames, or numSlots when the saves fill the rest.
        if(numSaveGames >= numSlots) {
            // Saves fill every slot except the last, so the last slot becomes the anonymous
            // option.
            _recruiterSlots[numSlots].gameObject.SetActive(true);
        } else {
            // With 4 slots and 1 save, slot 0 shows the save, slot 1 becomes the anonymous option,
            // and slots 2 and 3 are hidden.
            _recruiterSlots[numSaveGames].gameObject.SetActive(true);
            for(int i = numSaveGames + 1; i < numSlots + 1; i++) {

                _recruiterSlots[i].gameObject.SetActive(false);
            }
        }

        _isRecruiterSavegameAvailable = numSaveGames > 0;
        _savegamesInitialized = true;

        // A recruiter is available when a save was found and a slot can show it.
        bool isAnyRecruiterAvailable = _isRecruiterSavegameAvailable && numSlots > 0;
        // Exactly one of the two labels is shown.
        _noRecruiterAvailableLabel.SetActive(!isAnyRecruiterAvailable);
        _recruiterAvailableLabel.SetActive(isAnyRecruiterAvailable);
    }

    public void SetSelectedEpisode(UIEpisodeSlot episode)
    {
        if(SelectedRecruiter != null && SelectedRecruiter != episode) {
            SelectedRecruiter.Shrink(true);
        }

        SelectedRecruiter = episode;

        UpdateSelectedEpisodeLabel();
        UpdateLoadEpisodeButton();
        UpdateWarningLabel();
    }

    void UpdateSelectedEpisodeLabel()
    {
        bool hasSelectedRecruiter = HasRecruiterSelected();
        if(hasSelectedRecruiter){
            string recruiterName = GetSelectedRecruiterName();
            _recruiterNameLabel.text = recruiterName;
            _recruiterIdLabel.text = UIProfileSlot.GetOrwellId(recruiterName);
        } else {
            _recruiterNameLabel.text = string.Empty;
            _recruiterIdLabel.text = string.Empty;
        }

        _recruiterInfoParent.SetActive(hasSelectedRecruiter);
    }

    void UpdateLoadEpisodeButton()
    {
        _confirmRecruiterSelectionButton.interactable = (SelectedRecruiter != null);
    }

    void UpdateWarningLabel() {
        // Warns only when the anonymous option is picked although at least one recruiter save
        // exists.
        _noRecruiterSelectedWarning.SetActive(HasAnonymousRecruiterSelected() && _isRecruiterSavegameAvailable);
    }

    bool HasRecruiterSelected() {
        // Indexes below the count of shown saves point to real saves; the index equal to that
        // count is the anonymous slot.
        return SelectedRecruiter != null && SelectedRecruiter.EpisodeIndex < Mathf.Min(_recruiterSaveGames.Count, _recruiterSlots.Length - 1);
    }

    bool HasAnonymousRecruiterSelected() {
        // With 2 saves and 4 slots the bound is 2, so slot 2 is the anonymous option and slots 0
        // and 1 are saves.
        return SelectedRecruiter != null && SelectedRecruiter.EpisodeIndex == Mathf.Min(_recruiterSaveGames.Count, _recruiterSlots.Length - 1);
    }

    public void OnOpened()
    {
        if(_initialized) {
            return;
        }

        // Runs before the save list is loaded. With a null selection, the checks stop at the null
        // test, so the list is not read yet.
        SetSelectedEpisode(null);
        SetSaveGamesToSlots();
        for(int i = 0; i < _recruiterSlots.Length; i++) {
            _recruiterSlots[i].Shrink(false);
        }

        UpdateWarningLabel();

        _initialized = true;
    }

    public static void ResetAllElementsUsedDuringProfileCreation()
    {
        _initialized = false;
        if(Instance != null) {
            // Also re-enables the confirm button, which SetSelectedEpisode leaves disabled while
            // nothing is selected. The slots and the save list are left as they are.
            Instance._confirmRecruiterSelectionButton.interactable = true;
        }
    }

    public string GetSelectedRecruiterName()
    {
        if(!HasRecruiterSelected()) {
            return string.Empty;
        }

        // HasRecruiterSelected has kept the index below the save count, so it names the save shown
        // in that slot. With nothing selected, or the anonymous option selected, the result is
        // empty.
        return _recruiterSaveGames[SelectedRecruiter.EpisodeIndex].PlayerName;
    }

    public SaveGame GetSelectedRecruiterSaveGame()
    {
        // Returns null both when nothing is selected and when the anonymous option is selected.
        if(!HasRecruiterSelected()) {
            return null;
        }

        return _recruiterSaveGames[SelectedRecruiter.EpisodeIndex];
    }
}
