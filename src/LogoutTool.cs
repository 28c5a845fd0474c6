/*
 * Handles the end of a day. ShowGameUILogout reveals a pulsing logout button and stores the
 * level-complete state. OpenDebriefingWindow flags that state, ticks the flow and shows a summary
 * built from elements grouped by person through AddElement. From the summary, the next-day button
 * starts a coroutine that shows the next episode title, closes and resets three apps, clears the
 * elements and advances the flow. When the current flow is last, the teaser screen is shown
 * instead. FadingToNextDay and FadingToTeaserScreen make both summary buttons ignore clicks during
 * a transition.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Orwell.Applications;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LogoutTool : MonoBehaviour 
{
	public GameObject _debriefingUI;

	public DebriefingWindow _window;
	public Button _toMainMenuButton;
	public TextMeshProUGUI _toMainMenuLabel;
	public Button _nextDayButton;
	public TextMeshProUGUI _summaryDayXLabel;
	public Button _logoutToDebriefing;

	public OverlayController _logoutTransitionOverlay;
	public FadeInOutAnimator _episodeLabelOverlay;

	public ScaleImageAnimation LogoutButtonAnimationPrefab;

	// Maps the person with whom this debriefing element is associated (empty string key means this element is not associated with a person) to a list of Debriefing elements that are associated with this person
	private Dictionary<string, List<NewDebriefingElementState> > _debriefingElements;
        
	/// <summary>
	/// True from the start of DoOverlayTransitionToNextDay until its final step. The in-game menu
	/// also reads it and refuses to open while it is set.
	/// </summary>
	public bool FadingToNextDay;
	/// <summary>
	/// Once the teaser is requested this stays true here, so both summary buttons ignore any
	/// further clicks.
	/// </summary>
	public bool FadingToTeaserScreen;
	private bool _debriefingCurrentlyOpen;

	/// <summary>
	/// OpenDebriefingWindow writes to this state and then clears it, so a ShowGameUILogout call
	/// must come before each opening.
	/// </summary>
	private LevelCompleteState _currentLevelCompleteState;
	
	// we keep track of the animation instance to be able to cancel it, if the full debriefing window is shown without the button interaction (e.g. at app end)
	private ScaleImageAnimation _logoutAnimationInstance;
	
	public TextMeshProUGUI _episodeLabelTop;
	public TextMeshProUGUI _episodeLabelBottom;
	/// <summary>
	/// All durations are in seconds. The transition overlay holds for _fadeShowDuration plus
	/// _timeToShowEpisodeName.
	/// </summary>
	public float _fadeInDuration = 1.0f;
	public float _fadeShowDuration = 1.0f;
	public float _fadeOutDuration = 1.0f;
	public float _timeToShowEpisodeName = 2.7f;

	public bool DebriefingCurrentlyOpen { get { return _debriefingCurrentlyOpen; }}

	/// <summary>
	/// Creating the element map here lets AddElement work from the first frame. The logout button,
	/// the debriefing UI and the episode labels all start hidden.
	/// </summary>
	void Awake()
	{
		HookUpOpenDebriefingButtonAction ();
		HookUpContinueButtonAction();
		HookUpToMainMenuButton();
		ClearDebriefing();
		
		HideGameUILogout ();
		this.Hide ();

		_episodeLabelTop.gameObject.SetActive(false);
		_episodeLabelBottom.gameObject.SetActive(false);
	}

	private void Hide()
	{
		_debriefingUI.SetActive (false);
	}

	public void ClearDebriefing()
	{
		// Replaces the map instead of clearing it. Runs in Awake and again just before the next
		// flow starts.
		this._debriefingElements = new Dictionary<string, List<NewDebriefingElementState>> ();
	}

	public void AddElement(NewDebriefingElementState element)
	{
		List<NewDebriefingElementState> value = null;
		// Groups elements by PersonId, keeping insertion order within each group. A null PersonId
		// would throw, since Dictionary rejects null keys.
		if(!_debriefingElements.TryGetValue(element.PersonId, out value))
			{
			 	value = new List<NewDebriefingElementState>();
				_debriefingElements.Add(element.PersonId, value);
			}
		value.Add(element);
	}

	private void HookUpOpenDebriefingButtonAction()
	{
		// Clearing the listeners first means each hook-up leaves exactly one handler on the
		// button.
		_logoutToDebriefing.onClick.RemoveAllListeners();
		_logoutToDebriefing.onClick.AddListener(ShowLogoutAcknowledgePopUp);
	}

	private void ShowLogoutAcknowledgePopUp()
	{
		// Logging out is blocked while commentary is pending or active, and the pulsing goes on.
		if (!CanLogout())
		{
			Debug.LogWarning("Can't logout due to pending or active commentary");
			return;
		}
		
		// The pulse is paused while the confirmation popup is up.
		if (_logoutAnimationInstance != null)
		{
			_logoutAnimationInstance.StopAnimation();
		}

		MenuPopUp.PopUpStrings strings = new MenuPopUp.PopUpStrings {
			TitleText="FINISH WORK?",
			DialogueRow1Text="Are you sure you want to finish your work for today? All unprocessed Datachunks will expire.",
			YesButtonText="Yes, log out",
			NoButtonText="No, stay logged in"
		};
		// The last callback relaunches the pulse. Which popup outcome calls it is decided by
		// MenuPopUp.
		MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.EndDay,strings,null,() =>
		{
			if (_logoutAnimationInstance != null)
			{
				_logoutAnimationInstance.LaunchAnimation();
			}
		});
	}

	private bool CanLogout()
	{
		return !ApplicationManager.CommentaryTool.IsCommentaryPending() && !ApplicationManager.CommentaryTool.IsCommentaryActive();
	}

	private void HookUpContinueButtonAction()
	{
		_nextDayButton.onClick.RemoveAllListeners();
		_nextDayButton.onClick.AddListener(OnNextDayButtonClick);
	}

	private void HookUpToMainMenuButton()
	{
		_toMainMenuButton.onClick.RemoveAllListeners();
		_toMainMenuButton.onClick.AddListener(OnMainMenuButtonClick);
	}

	private void OnNextDayButtonClick()
	{
		// Ignoring clicks during a fade stops the coroutine or the teaser from starting twice.
		if(FadingToNextDay || FadingToTeaserScreen)
			return;

		// The last flow in the sequence has no next day, so it ends on the teaser screen.
		bool nextFlowExists = !FlowFSMController.GetInstance ().CurrentFlowIsLastinSequence ();
				
		if(nextFlowExists)
		{
			this.StartOverlayTransitionToNextDay();
		}
		else
		{
			ApplicationManager.TeaserScreenTool.ShowTeaser(FlowFSMController.GetInstance().CurrentFlowIndex);
			this.FadingToTeaserScreen = true;
		}
	}

	private void OnMainMenuButtonClick()
	{
		// With a next flow and a main menu scene, the click asks for confirmation, or enters the
		// main menu directly when no popup instance exists. Without a main menu scene the click
		// does nothing. On the last flow it shows the teaser, like the next-day button.
		bool nextFlowExists = !FlowFSMController.GetInstance ().CurrentFlowIsLastinSequence ();
		if(FadingToNextDay || FadingToTeaserScreen)
			return;
		
		if(nextFlowExists) 
		{
			if(Demiurge.GetInstance().HasMainMenuScene() )
			{
				if(MenuPopUp.Instance == null)
				{
					Demiurge.GetInstance().EnterMainMenu();
				}
				else
				{
					MenuPopUp.PopUpStrings strings = new MenuPopUp.PopUpStrings {
						TitleText="Log out",
						DialogueRow1Text="Are you sure you want to end the session and quit to the main menu?",
						NoButtonText="No",
						YesButtonText="Yes"
					};
					MenuPopUp.Instance.ShowPopUp(MenuPopUp.PopUpMode.QuitToMainMenu,strings,null,null);
				}
			}
		}
		else {
			ApplicationManager.TeaserScreenTool.ShowTeaser(FlowFSMController.GetInstance().CurrentFlowIndex);
			this.FadingToTeaserScreen = true;
		} 
	}

	/// <summary>
	/// With silent set, nothing in the coroutine yields, so it runs to completion inside
	/// StartCoroutine, in the same frame.
	/// </summary>
	public void StartOverlayTransitionToNextDay(bool silent)
	{
		StartCoroutine(this.DoOverlayTransitionToNextDay(silent));
	}

	public void StartOverlayTransitionToNextDay()
	{
		StartCoroutine(this.DoOverlayTransitionToNextDay(false));
	}

	/// <summary>
	/// Non-silent timeline with the defaults 1, 1, 1 and 2.7: the overlay gets 1, 3.7 and 1 s. The
	/// title shows for 2.7 s, and then the apps close and reset. The next flow starts at 4.7 s,
	/// after 2.7 + 2, which equals 1 + 3.7, and FadingToNextDay clears at 5.7 s.
	/// </summary>
	private IEnumerator DoOverlayTransitionToNextDay(bool silent)
	{
		this.FadingToNextDay = true;
		
		// While a save game is being replayed, the music fade and the logout sound are skipped.
		if (!SaveGameManager.Instance.UpdatingGameFromSaveGame)
		{
			// fade main theme out
			AtmoController.GetInstance().FadeMainTheme(false);
			AudioPlayer.PlaySoundForEvent(AudioEvent.SystemLogoutContinue);
		}

		if (!silent)
		{
			StartCoroutine(_logoutTransitionOverlay.ShowOverlayWithFade(_fadeInDuration, _fadeShowDuration + _timeToShowEpisodeName, _fadeOutDuration, Color.white));
			
			_episodeLabelTop.gameObject.SetActive(true);
			_episodeLabelBottom.gameObject.SetActive(true);
			_episodeLabelOverlay.gameObject.SetActive(false); // force deinit of the episode overlay so it can be fade in
			_episodeLabelOverlay.gameObject.SetActive(true);
			StartCoroutine(_episodeLabelOverlay.FadeAllAtOnce(true, _fadeInDuration, _fadeInDuration));


			// A name like "Episode 2: Title" is split at the colons. Only the first two parts are
			// used, and the second loses its first character, the space after the colon. A name
			// without a colon leaves both labels unchanged.
			string[] splitText = FlowFSMController.GetInstance().GetNextEpisodeName().Split(':');
			if (splitText.Length > 1)
			{
				_episodeLabelTop.text = splitText[0];
				_episodeLabelBottom.text = splitText[1].Remove(0,1);
			}

			yield return new WaitForSeconds(_timeToShowEpisodeName);
			StartCoroutine(_episodeLabelOverlay.FadeAllAtOnce(false, _fadeInDuration, _fadeInDuration));
		}

		HideLogoutWindow();
		// On the non-silent path this runs while the overlay still covers the screen, just after
		// the title has shown.
		ApplicationManager.GetInstance().CloseApplication(App.AppType.Reader);
		ApplicationManager.GetInstance().CloseApplication(App.AppType.Listener);
		ApplicationManager.GetInstance().CloseApplication(App.AppType.Insider);

                
		ApplicationManager.Reader.ResetApp();
		ApplicationManager.Listener.ResetApp();
		ApplicationManager.Insider.ResetApp();

		if (!silent)
		{
    		yield return new WaitForSeconds(_fadeShowDuration + _fadeOutDuration);
		}
		// Elements are cleared only just before the next flow, so the debriefing keeps its data
		// through the fade.
		ClearDebriefing();
		Demiurge.GetInstance().ContinueWithNextFlow();
		if (!silent)
		{
    		yield return new WaitForSeconds(_fadeInDuration);
		}
		this.FadingToNextDay = false;
	}

	public void ShowGameUILogout(LevelCompleteState state)
	{
		FlowData.FlowOptions flowOptions = FlowFSMController.GetInstance().GetCurrentFlowOptions();
		bool fastForwardMode = flowOptions._fastForwardMode; 
		bool stopAtFlowEnd = flowOptions._stopAtFlowEnd;
		bool lastInSequence = FlowFSMController.GetInstance().CurrentFlowIsLastinSequence();
		
		// In fast forward mode, don't show this button...
		// Unless it's the last flow or the flow has explicitly set this property
		if (!fastForwardMode || lastInSequence || stopAtFlowEnd)
		{
			_logoutToDebriefing.gameObject.SetActive (true);
			Debug.LogError ("enabling logout to next day button for state: " + state._stateName);
			
			if (LogoutButtonAnimationPrefab != null)
			{
				// The pulse is parented to the button and reset to unit scale at its origin, so it
				// sits exactly over the button.
				_logoutAnimationInstance = Instantiate(LogoutButtonAnimationPrefab.gameObject, _logoutToDebriefing.transform).GetComponent<ScaleImageAnimation>();
				_logoutAnimationInstance.transform.localScale = Vector3.one;
				_logoutAnimationInstance.transform.localPosition = Vector3.zero;
				_logoutAnimationInstance.LaunchAnimation();
			}
		}

		AudioPlayer.PlaySoundForEvent(AudioEvent.SystemToolUnlocked);

		_currentLevelCompleteState = state;
	}

	private void HideGameUILogout()
	{
		// Besides hiding the button, the caller closes the summary, restores the header and,
		// unless a save game is being replayed, saves the closed state to file.
		Debug.LogError ("HideGameUILogout");
		_logoutToDebriefing.gameObject.SetActive(false);
	}

	private void HideLogoutWindow()
	{
		this.HideGameUILogout ();

		_debriefingUI.SetActive (false);
		ApplicationManager.GetInstance ().ShowGameHeaderUI (true);
		this._debriefingCurrentlyOpen = false;

		var saveGameManager = SaveGameManager.Instance;
		if (saveGameManager != null && !saveGameManager.UpdatingGameFromSaveGame) {
			saveGameManager.SaveDebriefingOpenedState (false);
			saveGameManager.SaveSessionToFile ();
		}
	}

	public void OpenDebriefingWindow()
	{	
		ApplicationManager.GetInstance().StopAllAppInteraction();

		// The state is flagged before Tick so the flow controller reads the debriefing as opened.
		// The reference is dropped afterwards.
		this._currentLevelCompleteState.DebriefingOpened = true;
		FlowFSMController.GetInstance().Tick();
		this._currentLevelCompleteState = null;

		this._debriefingCurrentlyOpen = true;

		// The pulse is destroyed here rather than stopped, so the popup callback has nothing left
		// to relaunch.
		if (_logoutAnimationInstance != null)
		{
			Destroy(_logoutAnimationInstance.gameObject);
			_logoutAnimationInstance = null;
		}

		ApplicationManager.GetInstance ().ShowGameHeaderUI (false);

		AtmoController.GetInstance().PlayMainTheme();
		
		// The flow index is zero-based, so index 0 shows "Summary Day 1".
		this._summaryDayXLabel.text = SUMMARY_DAY_TEXT + (FlowFSMController.GetInstance().CurrentFlowIndex + 1).ToString();

		CreateDebriefingUI ();
		_debriefingUI.SetActive (true);

		AudioPlayer.PlaySoundForEvent(AudioEvent.SystemLogout);

		var saveGameManager = SaveGameManager.Instance;
		if (saveGameManager != null && !saveGameManager.UpdatingGameFromSaveGame) {
			saveGameManager.SaveDebriefingOpenedState (true);
			saveGameManager.SaveSessionToFile ();
		}
	}

	private void CreateDebriefingUI()
	{
		_window.ClearUi ();
		StartCoroutine(this.CreateDebriefingEntriesAnimated());
	}

	/// <summary>
	/// The groups are sorted by descending element count in a copy, and ties keep no fixed order.
	/// After 0.2 s the global group appears, then each person group after its own 0.55 s pause.
	/// Example: global 2, A 3, B 1 appear at 0.75, 1.3 and 1.85 s.
	/// </summary>
	private IEnumerator CreateDebriefingEntriesAnimated()
	{
		List<KeyValuePair<string, List<NewDebriefingElementState>>> sortedElements = _debriefingElements.ToList ();
		sortedElements.Sort (delegate(KeyValuePair<string, List<NewDebriefingElementState>> pair1, KeyValuePair<string, List<NewDebriefingElementState>> pair2)
			{
				return pair2.Value.Count.CompareTo (pair1.Value.Count);
			});

		yield return new WaitForSeconds(0.2f);

		if (_debriefingElements.ContainsKey(String.Empty))
		{
			yield return new WaitForSeconds(0.55f);
			for (int j = 0; j < _debriefingElements[String.Empty].Count; j++)
			{
				this.CreateUiEntry(_debriefingElements[String.Empty][j]);
			}
		}

		foreach (KeyValuePair<string, List<NewDebriefingElementState>> elements in sortedElements)
		{
			if (elements.Key != String.Empty)
			{
				yield return new WaitForSeconds(0.55f);
				for (int j = 0; j < elements.Value.Count; j++)
				{
					this.CreateUiEntry(elements.Value[j]);
				}
			}
		}
	}

	private void CreateUiEntry(NewDebriefingElementState element)
	{
		// A null or empty PersonId makes a global entry with its headline; any other id makes a
		// person entry.
		if (String.IsNullOrEmpty (element.PersonId)) {
			this._window.CreateGlobalEntry (element.Text,element.GlobalHeadlineText);
		} else {
			this._window.CreatePersonEntry (element.PersonId, element.Text);
		}
	}

	private static readonly string SUMMARY_DAY_TEXT = "Summary Day ";
}
