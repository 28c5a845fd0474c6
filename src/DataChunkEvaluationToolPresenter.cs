/*
 * Drives the chunk-evaluation overlays: drop-area hints switched on and off on demand, and a timed
 * sequence of evaluation, searching and result screens. Each timed Show method starts its overlay
 * through OverlayController.ShowOverlay(duration, delay). It returns duration plus delay in
 * seconds, so a caller can wait that long before starting the next step. The evaluation screen
 * also spins an inner icon with a tween that lasts as long as the screen.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Tweens;
using TMPro;
using UnityEngine.UI;

public class DataChunkEvaluationToolPresenter : MonoBehaviour
{
	/// <summary>
	/// Localization keys looked up through SmartLocalization's LanguageManager.
	/// </summary>
	private static readonly string LOCAKEY_PROFILER_POPUP_ONE_NEW_DOCUMENT = "PROFILER_POPUP_ONE_NEW_DOCUMENT";
	private static readonly string LOCAKEY_PROFILER_POPUP_NEW_DOCUMENTS = "PROFILER_POPUP_NEW_DOCUMENTS";

	[Header("Drop Area Overlays")]
	public OverlayController _wrongProfileScreen;
	public OverlayController _conflictingDataChunkScreen;
	public OverlayController _uploadDataChunkScreen;
	[Header("Info Evaluation Screen")]
	public OverlayController _informationEvaluationScreen;
	public Transform _innerIcon;
	[Header("Searching Data Screen")]
	public OverlayController _searchingForDocumentsOverlay;
	[Header("Resulting Documents Screen")]
	public OverlayController _resultingDocumentsOverlay;
	public OverlayController _noResultingDocumentsOverlay;
	public TextMeshProUGUI _resultNumberLabel;
	public TextMeshProUGUI _resultLabel;
	[Header("Submit Data Screen")]
	public OverlayController _submitDataOverlay;
	public GameObject _chunkContainer;
	public GameObject _chunkPrefab;
	public TextMeshProUGUI _resultTextField;

	/// <summary>
	/// Delays and durations in seconds. Each screen's pair goes to its overlay as (duration, delay)
	/// and is summed as the return value of its Show method.
	/// </summary>
	public float _displayDelayInformationEvaluationScreen = 0.3f;
	public float _displayDurationInformationEvaluationScreen = 2.0f;
	public float _displayDelaySearchingDocumentsScreen = 1.4f;
	public float _displayDurationSearchingDocumentsScreen = 2.5f;
	public float _displayDelayResultingDocumentsScreen = 1.4f;
	public float _displayDurationResultingDocumentsScreen = 2.5f;
	public float _displayDurationSubmitScreen = 2.5f;

	/// <summary>
	/// When set, the timed Show methods return 0 and leave every overlay untouched, so a caller
	/// waiting on their return values moves on at once.
	/// </summary>
	public bool SkipEvaluation { get; set; }
	public bool IsSubmitScreenActive
	{
		get { return _submitDataOverlay.IsActive; }
	}
	public bool IsOverlayShown
	{
		get { return _informationEvaluationScreen.IsActive || _searchingForDocumentsOverlay.IsActive || _resultingDocumentsOverlay.IsActive || _noResultingDocumentsOverlay.IsActive || _submitDataOverlay.IsActive; }
	}

	public float ShowSearchingDocumentsScreen(int bookmarksUnlockedImmediately)
	{
		if (SkipEvaluation)
		{
			return 0f;
		}

		GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, _displayDurationSearchingDocumentsScreen, _displayDelaySearchingDocumentsScreen);
		_searchingForDocumentsOverlay.ShowOverlay(_displayDurationSearchingDocumentsScreen, _displayDelaySearchingDocumentsScreen);
		// With the defaults this returns 2.5 + 1.4 = 3.9 seconds.
		return _displayDurationSearchingDocumentsScreen + _displayDelaySearchingDocumentsScreen;
	}

	public float ShowSearchResultScreen(int followingBookmarkCount, int bookmarksUnlockedImmediately)
	{
		if (SkipEvaluation)
		{
			return 0f;
		}

		string resultString;
		// Exactly one document takes the singular text; any other count takes the plural one.
		if (bookmarksUnlockedImmediately == 1)
		{
			resultString = SmartLocalization.LanguageManager.Instance.GetTextValue(LOCAKEY_PROFILER_POPUP_ONE_NEW_DOCUMENT);
		}
		else
		{
			resultString = SmartLocalization.LanguageManager.Instance.GetTextValue(LOCAKEY_PROFILER_POPUP_NEW_DOCUMENTS);
		}

		GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, _displayDurationResultingDocumentsScreen, _displayDelayResultingDocumentsScreen);
		// A positive count fills the number and text labels before the result overlay is shown;
		// for example, 3 sets the number label to "3" with the plural text. Zero or a negative
		// count shows the no-results overlay instead.
		if (bookmarksUnlockedImmediately > 0)
		{
			_resultNumberLabel.text = bookmarksUnlockedImmediately.ToString();
			_resultLabel.text = resultString;
			_resultingDocumentsOverlay.ShowOverlay(_displayDurationResultingDocumentsScreen, _displayDelayResultingDocumentsScreen);
		}
		else
		{
			_noResultingDocumentsOverlay.ShowOverlay(_displayDurationResultingDocumentsScreen, _displayDelayResultingDocumentsScreen);
		}
		return _displayDurationResultingDocumentsScreen + _displayDelayResultingDocumentsScreen;
	}

	public void HideAllOverlays()
	{
		_noResultingDocumentsOverlay.ShowOverlay(false);
		_resultingDocumentsOverlay.ShowOverlay(false);
		_informationEvaluationScreen.ShowOverlay(false);
		_wrongProfileScreen.ShowOverlay(false);
		_conflictingDataChunkScreen.ShowOverlay(false);
		_uploadDataChunkScreen.ShowOverlay(false);
	}

	public float ShowInformationEvaluationScreen()
	{
		if (SkipEvaluation)
		{
			return 0f;
		}

		GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, _displayDurationInformationEvaluationScreen, _displayDelayInformationEvaluationScreen);
		_informationEvaluationScreen.ShowOverlay(_displayDurationInformationEvaluationScreen, _displayDelayInformationEvaluationScreen);

		// animate inner circle
		TweenRunner<FloatTween> tweenRunner = new TweenRunner<FloatTween>();
		tweenRunner.Init(this);
		FloatTween floatTween = new FloatTween();
		// The tween lasts the screen's duration plus delay, 2.3 seconds with the defaults, so the
		// icon spins for the whole time the screen is scheduled.
		floatTween.duration = _displayDurationInformationEvaluationScreen + _displayDelayInformationEvaluationScreen;
		floatTween.startFloat = 0;
		floatTween.targetFloat = -1;
		// Each change callback rotates the icon by value * 15 degrees on top of its current
		// rotation. The turn per step grows from 0 to -15 degrees, so the spin speeds up as the
		// tween nears -1.
		floatTween.AddOnChangedCallback((float value) => AnimateIcon(value));
		// Unscaled time keeps the animation running even when Time.timeScale is 0.
		floatTween.ignoreTimeScale = true;
		tweenRunner.StartTween(floatTween);
		return _displayDurationInformationEvaluationScreen + _displayDelayInformationEvaluationScreen;
	}

	private void AnimateIcon(float value)
	{
		_innerIcon.Rotate(new Vector3(0, 0, value * 15.0f));
	}

	public void ShowWrongProfileChunkScreen(bool show)
	{
		_wrongProfileScreen.ShowOverlay(show);
	}

	public void ShowConflictingDataChunkScreen(bool show)
	{
		_conflictingDataChunkScreen.ShowOverlay(show);		
	}

	public void ShowUploadDataChunkScreen(bool show)
	{
		_uploadDataChunkScreen.ShowOverlay(show);
	}

	public void ShowGreyAllOutOverlay(bool show)
	{
		GreyOutTool.GetInstance().ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, show);
	}

	private void AddChunkToScreen(DataChunk chunk)
	{

	}

	/// <summary>
	/// Clears the result text and destroys every child of the chunk container. Destroy is deferred
	/// to the end of the frame, so removing children while iterating the transform skips none.
	/// </summary>
	private void Reset()
	{
		SetResultText(string.Empty);

		foreach (Transform t in _chunkContainer.transform)
		{
			Destroy(t.gameObject);
		}
	}

	public void SetResultText(string s)
	{
		_resultTextField.text = s;
	}
}
