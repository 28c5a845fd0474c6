/*
 * Runs the in-game pause menu and its objective log. ESC and three toggle buttons all go through
 * Show. Show refuses to open while a debriefing, load, modal commentary, popup, day fade, end
 * animation or save-game replay is in progress. Otherwise it pauses the game and shows the menu
 * with its overlay. Other code fills the header labels and the objective log by id:
 * AddNewObjective creates an entry under the new-objectives parent, and SetObjectiveCompleted
 * swaps it for a solved entry under the completed parent. A completion that arrives before its
 * objective exists is held in a set and applied when the objective is added.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IngameMenuTool : MonoBehaviour
{
    public GameObject _ingameMenuUI;

    public OverlayController _additionalIngameMenuOverlay;

    public TextMeshProUGUI _dateLabel;
    public TextMeshProUGUI _weatherDescriptionLabel;
    public TextMeshProUGUI _mottoOfTheDayLabel;
    public TextMeshProUGUI _degreeLabel;
    public Image _weatherIcon;

    public Transform _newObjectiveParent;
    public Transform _completedObjectiveParent;
    
    public Button _toggleLogButton;
    public Button _toggleLogButtonOrwellLogo;
    public Button _toggleLogButtonOrwellLogoIngameMenu;
    public Button _toMainMenuButton;
    public GameObject _toMainMenuButtonGO;
    public GameObject _quitButtonGO;
    public Button _quitButton;

    /// <summary>
    /// Mirrors whether _ingameMenuUI is shown. Show sets it only as its last step, so an open
    /// request that gets refused leaves it false.
    /// </summary>
    private bool _isOpen;
    // Maps the objective's DB id to the ObjectiveIngameMenuEntry
    private System.Collections.Generic.Dictionary<long, ObjectiveIngameMenuEntry> _activeObjectives;
    // Temporarily stores completed objectives that don't have an ObjectiveIngameMenuEntry instance (i.e. no "SaveStatusChanged" event fired before they were set to completed)
    private System.Collections.Generic.HashSet<long> _notYetCreatedButCompletedObjectives;

    public bool IsOpen { get { return _isOpen; } }

    private void Start()
    {
        // AddNewObjective and SetObjectiveCompleted both use this set without a null check, so
        // neither may run before Start has created it.
        _notYetCreatedButCompletedObjectives = new System.Collections.Generic.HashSet<long>();

        // All three buttons share one toggle, so each of them closes the menu as well as opens it.
        _toggleLogButton.onClick.AddListener(ToogleShow);
        _toggleLogButtonOrwellLogo.onClick.AddListener(ToogleShow);
        _toggleLogButtonOrwellLogoIngameMenu.onClick.AddListener(ToogleShow);
        
        // In exhibition mode the quit button is hidden and the main-menu button is moved down,
        // both before the menu is first hidden.
        SetupMainMenuButton();
        SetupQuitButton();
        _quitButton.onClick.AddListener(ShowQuitPopUp);
        
        // The menu starts hidden, which matches the default false of _isOpen.
        _ingameMenuUI.SetActive(false);
    }
    
    /// <summary>
    /// Both popups pass null for the two trailing callbacks, so what happens on confirm is left to
    /// MenuPopUp's handling of the given mode.
    /// </summary>
    private void ShowLogoutPopUp()
    {
        MenuPopUp.PopUpStrings strings = new MenuPopUp.PopUpStrings {
            TitleText="Log Out",
            DialogueRow1Text="Are you sure you want to log out? Orwell will remember where you left off.",
            YesButtonText="Yes",
            NoButtonText="No"
        };
        MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.QuitToMainMenu,strings,null,null);
    }
    
    private void ShowQuitPopUp()
    {
        MenuPopUp.PopUpStrings strings = new MenuPopUp.PopUpStrings {
            TitleText="Quit Orwell",
            DialogueRow1Text="Are you sure you want to quit your session? Orwell will remember where you left off.",
            YesButtonText="Yes",
            NoButtonText="No"
        };
        MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.QuitGame,strings,null,null);
    }
    
    private void SetupMainMenuButton()
    {
        // Without a main menu scene the button is hidden rather than wired, so the logout popup
        // cannot be reached.
        if(Demiurge.GetInstance().HasMainMenuScene())
        {
            _toMainMenuButton.onClick.AddListener(ShowLogoutPopUp);
        }
        else
        {
            _toMainMenuButtonGO.SetActive(false);
        }
    }
    
    private void SetupQuitButton()
    {
            if(GameConfiguration.IsExhibitionMode())
            {
                _quitButtonGO.SetActive(false);
                // Only y changes: the button keeps its x and z and moves 120 local units down.
                _toMainMenuButtonGO.transform.localPosition = new Vector3(_toMainMenuButtonGO.transform.localPosition.x,_toMainMenuButtonGO.transform.localPosition.y-120,_toMainMenuButtonGO.transform.localPosition.z);
            }
    }

    private void Update()
    {
        // ESC toggles through Show, so opening faces the same blocking checks as the buttons do.
        if (InputManager.GetESCKeyDown())
        {
            this.Show(!_isOpen);
        }
    }
    

    /// <summary>
    /// Only opening is checked against the blocking flags; closing goes straight through. Example:
    /// with a popup active, Show(true) returns before pausing and leaves _isOpen false.
    /// </summary>
    public void Show(bool show)
    {
        if (show)
        {
            // The conditions are OR-ed together, so any one of them being true is enough to block
            // opening.
            bool disableTool = Orwell.Applications.ApplicationManager.LogoutTool.DebriefingCurrentlyOpen;
            disableTool |= FlowFSMController.GetInstance().IsLoading;
            disableTool |= Orwell.Applications.ApplicationManager.CommentaryTool.IsModalWindowOpened();
            disableTool |= MenuPopUp.Instance.IsPopUpActive;
            disableTool |= Orwell.Applications.ApplicationManager.LogoutTool.FadingToNextDay;
            disableTool |= EndOfGameAnimation.AnimationIsRunning;
            disableTool |= Orwell.Saving.SaveGameManager.Instance.UpdatingGameFromSaveGame;

            if (disableTool)
            {
                return;
            }
        }
        
        // Before the game pauses, an active drag is aborted and the profile is told the drag
        // ended. This keeps a drag from carrying on under the menu.
        if(show && DragTool.CurrentDragInstance != null)
        {
            DragTool.CurrentDragInstance.AbortDrag();
            Orwell.Applications.ApplicationManager.Profile.OnEndDataChunkDrag(true);
        }

        // Pausing follows the requested state, so closing the menu also unpauses the game.
        Demiurge.GetInstance().PauseGame(show);

        _ingameMenuUI.SetActive(show);
        _additionalIngameMenuOverlay.ShowOverlay(show);
        _isOpen = show;

        AudioPlayer.PlaySoundForEvent(show ? AudioEvent.IngameMenuOpen : AudioEvent.IngameMenuClose);
    }

    public void ToogleShow()
    {
        this.Show(!_isOpen);
    }

    public void SetDate(System.DateTime newDate)
    {
        // Puts the month abbreviation and zero-padded day on the first line and the four-digit
        // year on the second. Month names follow the current culture.
        string dateString = newDate.ToString("MMM dd\nyyyy");
        _dateLabel.text = dateString;
    }

    public void SetWeatherDescription(string descr)
    {
        // Null or empty text keeps the previous label instead of blanking it.
        if (!string.IsNullOrEmpty(descr))
        {
            _weatherDescriptionLabel.text = descr;
        }
    }

    public void SetMottOfTheDay(string motto)
    {
        // Same rule as the weather text: null or empty keeps the current motto.
        if (!string.IsNullOrEmpty(motto))
        {
            _mottoOfTheDayLabel.text = motto;
        }
    }
    
    public void SetDegree(int degrees)
    {
        // Zero is treated as no value and leaves the previous text. For example, 12 shows as
        // "12°C" and -3 as "-3°C".
        if (degrees != 0)
        {
            _degreeLabel.text = degrees + "°C"; 
        }
    }

    public void SetWeatherIcon(Sprite sprite)
    {
        _weatherIcon.sprite = sprite;
    }

    // a person Id can be given, if the objective is connected to someone. Otherwise empty string.
    public void AddNewObjective(long id, string headerText, string objectiveText, string personId)
    {
        // The id map is created on first use; SetObjectiveCompleted handles the case where it is
        // still null.
        if (_activeObjectives == null)
        {
            _activeObjectives = new System.Collections.Generic.Dictionary<long, ObjectiveIngameMenuEntry>();
        }

        var objectiveEntry = CreateNewObjective(headerText, objectiveText, personId);
        // Sibling index 1 places each new entry right after the parent's first child, so the
        // newest objective is listed first. RemoveAllObjectiveEntries also leaves that first child
        // in place.
        objectiveEntry.transform.SetParent(_newObjectiveParent);
        objectiveEntry.transform.localScale = Vector3.one;
        objectiveEntry.transform.SetSiblingIndex(1);
        // Dictionary.Add throws on a duplicate key, so an id can only be added again after
        // completion has removed it.
        _activeObjectives.Add(id, objectiveEntry);
        
        // The held id is checked only after the entry is registered, because SetObjectiveCompleted
        // finds the entry by looking the id up in _activeObjectives.
        if (_notYetCreatedButCompletedObjectives.Contains(id))
        {
            // This happens in cases where e.g. an objective should be set to complete on the first of save game update loop. This would lead to an entry insertance while there's no corresponding connection in the _activeObjectives
            // dict yet. Therefore we hold this completion until the creation of the entry (this method) is done, and then move it directly to the completed section (which triggers the completion animation).
            // Note: there might be cases where the hold completion state overrides a delete, which would then lead to a row in the infolog that can't be selected. For now, this edge case should be okay to have.
            SetObjectiveCompleted(id, personId);
        }
    }

    /// <summary>
    /// Builds an entry from the new-objective prefab. It uses the first ObjectiveIngameMenuEntry
    /// found, searching inactive children too.
    /// </summary>
    private ObjectiveIngameMenuEntry CreateNewObjective(string headerText, string objectiveText, string personId)
    {
        GameObject obj = GameObject.Instantiate(ContentImportPrefabs.Instance._newObjectiveIngameMenuEntry);
        ObjectiveIngameMenuEntry newLogEntry = obj.GetComponentsInChildren<ObjectiveIngameMenuEntry>(true)[0];
        newLogEntry._objectiveHeaderLabel.text = headerText;
        newLogEntry._objectiveTextLabel.text = objectiveText;
        // Registering the label lets NameResolver update names in the objective text after
        // creation.
        NameResolver.Instance.RegisterAndUpdateNames(newLogEntry._objectiveTextLabel);

        // An empty personId hides the portrait. Otherwise the sprite is loaded and registered so
        // that later portrait updates reach this image.
        if (string.IsNullOrEmpty(personId))
        {
            newLogEntry._portrait.gameObject.SetActive(false);
        }
        else
        {
            newLogEntry._portrait.gameObject.SetActive(true);
            newLogEntry._portrait.sprite = PortraitManager.GetPortrait(personId);
            PortraitManager.GetInstance().RegisterPortraitToBeUpdated(personId, newLogEntry._portrait);
        }

        return newLogEntry;
    }

    // This simply creates the completed objective. Should be the copy's of the new objects (with a portrait to the right etc...) and go to the second list	
    private ObjectiveIngameMenuEntry CreateCompletedObjective(string headerText, string objectiveText, Sprite personPortrait, string personId)
    {
        // Mirrors CreateNewObjective but uses the completed prefab. It takes the sprite already
        // shown on the active entry instead of looking it up, and it skips name registration.
        GameObject obj = GameObject.Instantiate(ContentImportPrefabs.Instance._completedObjectiveIngameMenuEntry);
        ObjectiveIngameMenuEntry newLogEntry = obj.GetComponentsInChildren<ObjectiveIngameMenuEntry>(true)[0];
        newLogEntry._objectiveHeaderLabel.text = headerText;
        newLogEntry._objectiveTextLabel.text = objectiveText;

        // A null sprite means the active entry showed no portrait, in which case personId is not
        // registered either.
        bool hasPerson = personPortrait != null;
        newLogEntry._portrait.gameObject.SetActive(hasPerson);
        if (hasPerson)
        {
            newLogEntry._portrait.sprite = personPortrait;
            PortraitManager.GetInstance().RegisterPortraitToBeUpdated(personId, newLogEntry._portrait);
        }

        return newLogEntry;
    }

    /// <summary>
    /// Replaces the active entry with a solved copy in the completed list. An unknown id is held
    /// for AddNewObjective. An id whose entry Unity has already destroyed is dropped.
    /// </summary>
    public void SetObjectiveCompleted(long id, string personId)
    {
        ObjectiveIngameMenuEntry activeEntry = null;
        if (_activeObjectives == null || !_activeObjectives.TryGetValue(id, out activeEntry))
        {
            Debug.Log(this + ": You are trying to mark an objective as completed, but it wasn't added as new objective beforehand. (id " + id + "). Will be marked as completed once the objective is created.");
            _notYetCreatedButCompletedObjectives.Add(id);
            return;
        }
        
        // A destroyed Unity object still sits in the map under its key but compares equal to null,
        // which TryGetValue alone does not detect.
        if (activeEntry == null)
        {
            Debug.LogError("SetObjectiveCompleted: you are trying to mark an objective as completed, but it was destroyed beforehand");
            // Its stale id is dropped, and no solved entry is made from the destroyed one.
            _activeObjectives.Remove(id);
            return;
        }
        // The portrait carries over only if it was visible on the active entry.
        Sprite importantPersonPortrait = activeEntry != null && activeEntry._portrait.gameObject.activeSelf ? activeEntry._portrait.sprite : null;
        
        // The header becomes the fixed "Solved Objective". The text is copied from the live label,
        // so any names NameResolver has filled in come along.
        ObjectiveIngameMenuEntry completedEntry = CreateCompletedObjective("Solved Objective", activeEntry._objectiveTextLabel.text, importantPersonPortrait, personId);
        completedEntry.transform.SetParent(_completedObjectiveParent);
        completedEntry.transform.localScale = Vector3.one;
        // As with new objectives, index 1 lists the latest completion first.
        completedEntry.transform.SetSiblingIndex(1);
        
        _activeObjectives.Remove(id);
        // The id is removed before Destroy, which takes effect at the end of the frame, so the map
        // no longer points at the dying entry.
        Object.Destroy(activeEntry.gameObject);
    }
    
    public void RemoveAllObjectiveEntries()
    {
        // Both loops start at 1, so the first child of each parent survives. Because Destroy is
        // deferred, childCount does not shrink during the loop and every later child is reached.
        for(int i=1; i<_newObjectiveParent.childCount; i++)
        {
            Object.Destroy(_newObjectiveParent.GetChild(i).gameObject);
        }
        for(int i=1; i<_completedObjectiveParent.childCount; i++)
        {
            Object.Destroy(_completedObjectiveParent.GetChild(i).gameObject);
        }
    }
}
