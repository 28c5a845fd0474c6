/*
 * Drives a Unity profile screen: header labels and a portrait for one person, seven data-category
 * tabs that switch between per-person entry panels, a portrait-picker grid, and colour states for
 * task drop slots. ShowProfile is the main entry point. It fills the header, records the shown
 * person, shows only that person's panel, enables the tabs that have data and selects the first
 * non-empty one. UpdateDataFields is called once per field: it lazily builds a person's panel,
 * writes single-value fields into the header only for the shown person, and rebuilds entry labels
 * for multi-entry fields. Start must run first, because it binds the tab buttons, creates the
 * portrait list and creates the tween runner that later calls rely on. _personCurrentlyShown,
 * _currentDataCategory and the per-person panel dictionary are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orwell.Applications.Presenter.Animations;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.Tweens;

public class ProfilerProfilePresenter : MonoBehaviour
{
	// The person descriptors fields.
	public TextMeshProUGUI _unknownPersonLabel;
	public TextMeshProUGUI _nameLabel;
	public TextMeshProUGUI _fileNumberLabel;

	[Header ("ProfileImageManager")]
	public Image _portrait;
	public Sprite _anonymousPortrait;
	public Sprite _anonymousPortraitFemale;
	/// <summary>
	/// Sprites loaded from the shown person's portrait entries; rebuilt from scratch by
	/// CreateProfileImageManagerPortraits each time a portrait is set or the picker is toggled.
	/// </summary>
	private List<Sprite> _portraits;
	public GameObject _profileIconPrefab;
	public GameObject _arrowButton;

	[Header ("Profile Image Grid")]
	public Transform _profileImageContainer;
	public Image _gridScrollbarHandle;
	public GameObject _profileImageManager;
	private GameObject _profileImageManagerBG;
	/// <summary>
	/// Flipped at the start of a toggle, before its tween finishes, so it tells which way the
	/// picker is heading rather than whether the animation is done.
	/// </summary>
	private bool _isProfilImageManagerOpen;
	/// <summary>
	/// Runs the picker background's scale tween; created and bound to this component in Start, so
	/// the picker must not be toggled before Start.
	/// </summary>
	private TweenRunner<FloatTween> _floatTweenRunnerSpacing;
	/// <summary>
	/// Created on first use in AnimateCategoryLine.
	/// </summary>
	private TweenRunner<FloatTween> _lineTweenRunner;

	
	[Header ("Categories")]
	public TextMeshProUGUI _birthdayLabel;
	public TextMeshProUGUI _residenceLabel;
	public TextMeshProUGUI _occupationLabel;
	public TextMeshProUGUI _relationshipLabel;

	// Using an array for the localization keys, because the enum is not linear... feel free to change this.
	public string[] _dataCategoryLocaKeys = new string[] { "PROFILER_DATALABEL_APPEARANCE",
		                                                   "PROFILER_DATALABEL_BACKGROUND",
		                                                   "PROFILER_DATALABEL_PERSONALITYATTITUDE",
		                                                   "PROFILER_DATALABEL_ACTIVITIES",
		                                                   "PROFILER_DATALABEL_ALIASES",
		                                                   "PROFILER_DATALABEL_COMMUNICATION",
		                                                   "PROFILER_DATALABEL_CONTACTS"
	                                                   };

	/// <summary>
	/// Only its member count is read, to check that exactly seven category buttons are assigned.
	/// </summary>
	private enum DataCatagories
	{
		Appearance,
		Background,
		Attitude,
		Activities,
		Aliases,
		Communication,
		Social
	}

	/// <summary>
	/// Button index 0–6 of the highlighted tab, not a Person.BaseData value; it starts at 0, which
	/// matches Start giving button 0 its special sprite.
	/// </summary>
	private int _currentDataCategory;
	public TextMeshProUGUI _currentCategoryLabel;

	[Header ("Appearance, Background, Attitude, Activities, Aliases, Communication, Social (keep order)")]
	public List<Button> _dataCatagoriesButtons;
	/// <summary>
	/// Indexed by button index, so it needs at least as many icons as there are buttons, in the
	/// same order.
	/// </summary>
	public Graphic[] _dataCategoriesIcons;
	public Sprite _dataCategoryBackground;
	public Color _activeIconColor;
	public Sprite _activeIconSprite;
	public Color _inactiveIconColor;
	public Color _inactiveIconBGColor;
	public Color _entryBackgroundColor;
	public GameObject _dataCategoriesLine;

	// Various taskSlotColors.
	[SerializeField] private Color _defaultColor, _defaultColorOL, _highlightColor, _highlightColorOL, _mouseoverColor;
	[SerializeField] public Color _mouseoverColorOL, _inactiveColor, _inactiveColorOL;

	public delegate void ButtonEvent (int categoryIndex);

	[Header ("Personal Data List")]
	[SerializeField]
	private GameObject _personalDataUIParent;

	[SerializeField]
	private GameObject _personalDataUIPersonParentPrefab;
	public GameObject _profilerNameHeader;
	public GameObject _profilerBaseCategoryHeader;

	private Dictionary<string, GameObject> _personTaskUIs;
	/// <summary>
	/// Person id to the ProfileCategories component of that person's instantiated panel; its
	/// children are the per-category lists, in button order.
	/// </summary>
	private Dictionary<string, ProfileCategories> _personalProfileCategories;
	public GameObject _categoriesPrefab;
	public GameObject _dataEntryLabel;

	/// <summary>
	/// The two task dictionaries are created lazily and must hold the same keys, because the
	/// highlight methods read the flag for every image key through the indexer, which throws on a
	/// missing key.
	/// </summary>
	private Dictionary<uint, Image> TaskEntryImages {
		get { return _taskEntryImages ?? (_taskEntryImages = new Dictionary<uint, Image>()); }
	}

	private Dictionary<uint, bool> TaskEntryIsActive {
		get { return _taskEntryIsActive ?? (_taskEntryIsActive = new Dictionary<uint, bool>()); }
	}

	private Dictionary<uint, Image> _taskEntryImages;
	private Dictionary<uint, bool> _taskEntryIsActive;
	/// <summary>
	/// Set by ShowProfile; used as the key for the panel lookup, the portrait list and portrait
	/// changes.
	/// </summary>
	private string _personCurrentlyShown;

	public bool _isTargetPersonOpened;

	/// <summary>
	/// Binding the buttons first also makes every tab non-interactable until
	/// GetFirstNonEmptyDataCategory or CreateEntriesForCategory enables those that have data.
	/// </summary>
	void Start ()
	{
		// Subscribes the data selection buttons to this presenter method.
		HookupDataCatagoriesButtons (ShowDataCategory);

		// Hides the profile header.
		SetProfileHeaderActive (false);

		// Must exist before any SetProfileImage call, which clears it.
		_portraits = new List<Sprite> ();

		// Looked up by child name; a missing child makes .gameObject throw here.
		_profileImageManagerBG = _profileImageManager.transform.Find ("profile_image_manager_bg").gameObject;
		_profileImageManager.SetActive (false);

		if (_floatTweenRunnerSpacing == null)
			_floatTweenRunnerSpacing = new TweenRunner<FloatTween> ();
		_floatTweenRunnerSpacing.Init (this);

		// Swaps button 0's sprite with _dataCategoryBackground, so afterwards the field holds
		// button 0's original sprite, and ShowDataCategory uses that sprite for every inactive
		// tab.
		var tempSprite = _dataCatagoriesButtons [0].GetComponent<Image> ().sprite;
		_dataCatagoriesButtons [0].GetComponent<Image> ().sprite = _dataCategoryBackground;
		_dataCategoryBackground = tempSprite;
		_dataCatagoriesButtons [0].transform.GetComponent<RectTransform> ().sizeDelta = new Vector2 (128, 100);

	}

	// Binds the buttons to a click event.
	private void HookupDataCatagoriesButtons (ButtonEvent e)
	{
		// If we don't have a list then we leave.
		if (_dataCatagoriesButtons == null) {
			Debug.LogWarning (this + ": There are no _dataCatagoriesButtons set.");
			return;
		}

		// Check to make sure we are getting the right number of buttons.
		var catagories = Enum.GetValues (typeof (DataCatagories)).Length;
		// On a count mismatch nothing is bound and the buttons keep their inspector state.
		if (_dataCatagoriesButtons.Count != catagories) {
			Debug.LogError (this + ": Please set " + catagories + " data category buttons.");
			return;
		}

		// Iterate and bind the buttons.
		for (int i = 0; i < catagories; i++) {
			// A per-iteration copy is captured so that each lambda keeps its own value. The passed
			// number is the button position plus seven: button 0 passes 7, button 6 passes 13.
			// ShowDataCategory reads it as a Person.BaseData value.
			var local_i = i + 7;
			// Clearing first keeps repeated hookups from stacking duplicate handlers.
			_dataCatagoriesButtons [i].onClick.RemoveAllListeners ();
			_dataCatagoriesButtons [i].onClick.AddListener (() => e (local_i));
			_dataCatagoriesButtons [i].interactable = false;
		}
	}

	/// <summary>
	/// Throws NotImplementedException for a field outside the seven multi-entry fields, through the
	/// index lookup.
	/// </summary>
	private void MakeCategoryButtonInteractable (bool canBeClicked, Person.BaseData field)
	{
		int buttonIndex = GetCategoryIndexForMultipleEntryData (field);
		_dataCatagoriesButtons [buttonIndex].interactable = canBeClicked;
	}

	/// <summary>
	/// Maps a multi-entry field to its tab position; this order must match the button list,
	/// _dataCategoriesIcons, _dataCategoryLocaKeys and the child order of each person panel.
	/// </summary>
	public int GetCategoryIndexForMultipleEntryData (Person.BaseData data)
	{
		switch (data) {
		case Person.BaseData.Appearance:
			return 0;

		case Person.BaseData.Background:
			return 1;

		case Person.BaseData.PersonalityAttitude:
			return 2;

		case Person.BaseData.Activities:
			return 3;

		case Person.BaseData.Aliases:
			return 4;

		case Person.BaseData.Communication:
			return 5;

		case Person.BaseData.Contacts:
			return 6;

		default:
			throw new NotImplementedException ();
		}
	}

	/// <summary>
	/// Uses the exception from the index lookup as the test, so it is true for exactly the seven
	/// fields that lookup handles.
	/// </summary>
	public bool CategoryCanHaveSeveralEntries (Person.BaseData data)
	{
		try {
			GetCategoryIndexForMultipleEntryData (data);
		} catch (NotImplementedException) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Besides picking a category, this sets every tab's interactable state from whether the person
	/// has entries for it. The returned value is a Person.BaseData number, not a button index, and
	/// is meant for ShowDataCategory.
	/// </summary>
	private int GetFirstNonEmptyDataCategory (string personId)
	{
		var person = Cosmos.GetInstance ().GetPerson (personId);

		if (person == null) {
			return 0;
		}

		// -1 marks "none found yet", so only the first non-empty field is kept, while the loop
		// still goes on to update the remaining buttons.
		var firstCategoryNotEmptyIndex = -1;

		var allCategoryTypes = Enum.GetNames (typeof (Person.BaseData));
		for (int i = 0; i < allCategoryTypes.Length; i++) {
			// Treats every integer from 0 to the enum's name count minus one as a Person.BaseData
			// value.
			var currentEnum = (Person.BaseData)i;
			if (CategoryCanHaveSeveralEntries (currentEnum)) {
				var entryData = person.GetData (currentEnum);
				var isNotEmpty = entryData != null && entryData.Count > 0;
				if (isNotEmpty && firstCategoryNotEmptyIndex == -1) {
					firstCategoryNotEmptyIndex = i;
				}
				MakeCategoryButtonInteractable (isNotEmpty, currentEnum);
			}
		}

		// With no data at all, 0 is returned; ShowDataCategory maps it to button 0 unless that
		// value is a multi-entry field.
		return firstCategoryNotEmptyIndex == -1 ? 0 : firstCategoryNotEmptyIndex;
	}

	// Shows the data of the given category.
	public void ShowDataCategory (int dataIndex)
	{
		// Cast the category enum to an enum we can work with.
		var category = (Person.BaseData)dataIndex;
		// Any field without its own tab falls back to button 0.
		int newCategory;

		// Categories with several entries map to their button index.
		if (CategoryCanHaveSeveralEntries (category))
			newCategory = GetCategoryIndexForMultipleEntryData (category);
		else
			newCategory = 0;

		int oldCategory = _currentDataCategory;
		_currentDataCategory = newCategory;

		// Update the text saying what category were in.
		UpdateCategoryLabelText ();

		// Un-hilight the button for the previous button.
		var imageComp = _dataCatagoriesButtons [oldCategory].GetComponent<Image> ();
		// The previous tab gets the inactive sprite and colour back, and SetNativeSize restores
		// its size after the active state had stretched it.
		imageComp.sprite = _dataCategoryBackground;
		imageComp.color = _inactiveIconBGColor;
		imageComp.type = Image.Type.Simple;
		imageComp.SetNativeSize ();

		// The active tab's Button component is disabled so it ignores clicks until another tab is
		// chosen; the old one is re-enabled here.
		_dataCatagoriesButtons [oldCategory].enabled = true;
		_dataCategoriesIcons [oldCategory].color = _inactiveIconColor;

		// Change active catagoy icon to white.
		imageComp = _dataCatagoriesButtons [newCategory].GetComponent<Image> ();
		imageComp.sprite = _activeIconSprite;
		imageComp.color = _activeIconColor;
		imageComp.type = Image.Type.Sliced;
		var rect = imageComp.transform as RectTransform;
		rect.sizeDelta = new Vector2 (125, rect.sizeDelta.y);

		_dataCatagoriesButtons [newCategory].enabled = false;
		_dataCategoriesIcons [newCategory].color = Color.white;

		// Both edges of the line jump to the bottom position for the tab, -1210 - 110 × index. For
		// example, tab 2 gives -1430.
		_dataCategoriesLine.GetComponent<RectTransform> ().offsetMin = new Vector2 (
			_dataCategoriesLine.GetComponent<RectTransform> ().offsetMin.x,
			-1210 - (newCategory * 110)
		);
		_dataCategoriesLine.GetComponent<RectTransform> ().offsetMax = new Vector2 (
			_dataCategoriesLine.GetComponent<RectTransform> ().offsetMax.x,
			-1210 - (newCategory * 110)
		);

		// Only the top edge is then tweened back to -1210. For tab 2 the line grows to 220 units
		// tall; for tab 0 its height stays zero.
		AnimateCategoryLine ();

		// Display the correct categories.
		int index = 0;
		ProfileCategories currentProfile;
		// Does nothing until ShowProfile has set a person whose panel exists.
		if (_personalProfileCategories != null && _personalProfileCategories.TryGetValue (_personCurrentlyShown, out currentProfile))
		{
		foreach (Transform child in currentProfile.transform) {
				// Only the child whose position equals the button index stays active. The nearest
				// ScrollRect above it, searched even when inactive, gets that child as its
				// content.
				child.gameObject.SetActive (newCategory == index);
				// Transfer my scroll rect to the meanwhile activated object
				if (newCategory == index) child.GetComponentsInParent<ScrollRect> (true)[0].content = child as RectTransform;
				index++;
			}
		}
	}

	/// <summary>
	/// Reusing one runner means a new tween replaces the running one instead of racing it.
	/// </summary>
	private void AnimateCategoryLine ()
	{
		// One runner for the line, so a quick category switch stops the tween still running.
		if (_lineTweenRunner == null) {
			_lineTweenRunner = new TweenRunner<FloatTween> ();
			_lineTweenRunner.Init (this);
		}

		// Starts from the current top edge, which ShowDataCategory has just set, and ends at the
		// fixed top position.
		var floatTween = new FloatTween {
			duration = 0.3f,
			startFloat = _dataCategoriesLine.GetComponent<RectTransform> ().offsetMax.y,
			targetFloat = -1210
		};
		floatTween.AddOnChangedCallback (SetLineHeight);
		floatTween.ignoreTimeScale = true;
		_lineTweenRunner.StartTween (floatTween);	
	}

	/// <summary>
	/// Change callback for the line tween: moves only the top edge's y and keeps its x.
	/// </summary>
	private void SetLineHeight (float value)
	{
		_dataCategoriesLine.GetComponent<RectTransform> ().offsetMax = new Vector2 (
			_dataCategoriesLine.GetComponent<RectTransform> ().offsetMax.x,
			value
		);
	}

	/// <summary>
	/// Indexes the key array by button index, so the array must keep button order.
	/// </summary>
	private void UpdateCategoryLabelText ()
	{
		// Extracts the enum labels from the categories enum, and looks the up localized value in the locmanager.
		string localiKey = _dataCategoryLocaKeys [_currentDataCategory];

		// Only the appearance key has a fallback: an empty or null lookup shows "Physique". Other
		// keys show whatever the lookup returns.
		if (localiKey != "PROFILER_DATALABEL_APPEARANCE") {
			_currentCategoryLabel.text = LanguageManager.Instance.GetTextValue (localiKey);
		} else {
			string localizedText = LanguageManager.Instance.GetTextValue (localiKey);
			_currentCategoryLabel.text = string.IsNullOrEmpty (localizedText) ? "Physique" : localizedText;
		}
	}

	/// <summary>
	/// Builds a person's panel once. Later calls for the same id change nothing, including its
	/// active state.
	/// </summary>
	private void CreateCategoryLabels (string personId, bool isCurrentlyDisplayedPerson)
	{
		if (_personalProfileCategories == null) {
			_personalProfileCategories = new Dictionary<string, ProfileCategories> ();
		}

		ProfileCategories profileCategories;

		if (!_personalProfileCategories.TryGetValue (personId, out profileCategories)) {
			GameObject personalCategories = GameObject.Instantiate (_categoriesPrefab);
			personalCategories.name = personId;

			UnityQuery.GameObjects.SetParent (personalCategories, _personalDataUIParent);
			personalCategories.transform.localScale = Vector3.one;
			personalCategories.transform.localPosition = Vector3.zero;
			// Takes the first ProfileCategories found under the new object, inactive ones
			// included.
			profileCategories = personalCategories.GetComponentsInChildren<ProfileCategories> (true)[0];
			_personalProfileCategories.Add (personId, profileCategories);

			// set profile categries to inactive
			foreach (var child in FileImportTools.GetChildren(personalCategories)){
				// All category lists start hidden; ShowDataCategory turns on one of them.
				child.gameObject.SetActive(false);
			}
				
			// this is useful for an old profile, but needs to be separated out for when there is a new persona
			personalCategories.SetActive(isCurrentlyDisplayedPerson);
		}
	}

	/// <summary>
	/// Pushes one field of a person into the UI. Null or empty lists return before anything is
	/// created, so a person's panel appears only once some field has data. Single-value fields read
	/// only the first entry and reach the header only for the shown person.
	/// </summary>
	public void UpdateDataFields (string personId, Person.BaseData category, List<Person.DataEntry> fieldData,
	                              Sprite defaultPortrait, bool isCurrentlyDisplayedPerson)
	{
		if (fieldData == null) {
			return;
		}
		if (fieldData.Count == 0) {
			return;
		}

		CreateCategoryLabels (personId, isCurrentlyDisplayedPerson);

		// Header fields write into labels shared by all persons, so updates for other persons are
		// dropped here rather than stored.
		switch (category) {
		case Person.BaseData.Name:
			if (isCurrentlyDisplayedPerson) {
				SetNameLabelHeader (fieldData [0].Text);
			}
			break;

		case Person.BaseData.Portrait:
			if (isCurrentlyDisplayedPerson) {
				SetProfileImage (fieldData [0].Text, defaultPortrait, personId);
			}
			break;

		case Person.BaseData.DateOfBirth:
			if (isCurrentlyDisplayedPerson) {
				SetLabelDateOfBirth (fieldData [0].Text);
			}
			break;

		case Person.BaseData.Occupation:
			if (isCurrentlyDisplayedPerson) {
				SetLabelOccupation (fieldData [0].Text);
			}
			break;

		case Person.BaseData.Residence:
			if (isCurrentlyDisplayedPerson) {
				SetLabelResidence (fieldData [0].Text);
			}
			break;

		case Person.BaseData.Relationship:
			if (isCurrentlyDisplayedPerson) {
				SetLabelRelationship (fieldData [0].Text);
			}
			break;

		default:
			// Only the multi-entry categories have a parent for entries; any other field, such as
			// Empty, builds none.
			if (CategoryCanHaveSeveralEntries (category)) {
				CreateEntriesForCategory (personId, category, fieldData, isCurrentlyDisplayedPerson);
			}
			break;
		}
	}

	/// <summary>
	/// Uses the dictionary indexer, so the person's panel must already exist; UpdateDataFields
	/// creates it before reaching here.
	/// </summary>
	private GameObject GetCategroyParent (string personId, Person.BaseData field)
	{
		switch (field) {
		case Person.BaseData.Appearance:
			return _personalProfileCategories [personId]._appearanceGO;

		case Person.BaseData.PersonalityAttitude:
			return _personalProfileCategories [personId]._attitudeGO;

		case Person.BaseData.Background:
			return _personalProfileCategories [personId]._backgroundGO;

		case Person.BaseData.Contacts:
			return _personalProfileCategories [personId]._contactsGO;

		case Person.BaseData.Communication:
			return _personalProfileCategories [personId]._communicationGO;

		case Person.BaseData.Activities:
			return _personalProfileCategories [personId]._activitiesGO;

		case Person.BaseData.Aliases:
			return _personalProfileCategories [personId]._aliasesGO;

		default:
			return null;
		}
	}

	private void CreateEntriesForCategory (string personId, Person.BaseData field, List<Person.DataEntry> categoryData,
	                                       bool isCurrentlyDisplayedPerson)
	{
		// removing old entry labels
		var entryTypeParentObject = GetCategroyParent (personId, field);

		// Destroy is deferred to the end of the frame, so each old label can still be searched for
		// its text and unregistered from NameResolver after the call.
		foreach (Transform child in entryTypeParentObject.transform) {
			GameObject.Destroy (child.gameObject);
			TextMeshProUGUI textPanel = child.GetComponentsInChildren<TextMeshProUGUI> (true) [0];
			NameResolver.Instance.UnregisterOccurrences (textPanel);
		}

		// Builds one label per entry in list order; each one applies its entry with the shared
		// entry background colour.
		for (int i = 0; i < categoryData.Count; i++) {
			Person.DataEntry entry = categoryData [i];

			// Creatng a data entry label to the ui
			GameObject entryLabel = GameObject.Instantiate (_dataEntryLabel);

			UnityQuery.GameObjects.SetParent (entryLabel, entryTypeParentObject);
			entryLabel.transform.localScale = Vector3.one;
			entryLabel.transform.localPosition = Vector3.zero;

			PersonDataEntry entryComponent = entryLabel.GetComponent<PersonDataEntry> ();
			entryComponent.ApplyData (entry, _entryBackgroundColor);

			Debug.LogWarning ("setting entry to seen: " + entry.Text);

			// An entry counts as seen once it is turned into a label while its person is the one
			// currently shown.
			if (isCurrentlyDisplayedPerson) {
				// Entries built for persons who are not shown keep their seen flag as it was.
				entry.WasSeen = true;
			}
		}
		Debug.LogWarning ("Recreated profile data entries for category '" + field + "'");
		// Updates the shared tab button whichever person the entries belong to; the caller has
		// already rejected empty lists.
		MakeCategoryButtonInteractable (categoryData.Count > 0, field);
	}

	// Methods responsilbe for updating the UI with new data.
	void SetFilenumberLabelInHeader (string filenumber)
	{
		_fileNumberLabel.text = filenumber;
	}

	// LOCAL CONTENT METHODS

	private void SetProfileImage (string image, Sprite defaultPortrait = null, string personId = "")
	{
		// Rebuilds the picker's sprite list for _personCurrentlyShown, not for the personId passed
		// in.
		CreateProfileImageManagerPortraits ();
		Sprite defPortrait = null;
		// A supplied default sprite wins. Otherwise the sprite is loaded from Resources under
		// "Portraits/" plus the name, and if that load fails one of the two anonymous sprites is
		// chosen by PortraitManager.IsFemaleCharacter.
		if (defaultPortrait != null) defPortrait = defaultPortrait;
		else {
			defPortrait = Resources.Load<Sprite> ("Portraits/" + image);
			// PortraitImage is empty
			if (defPortrait == null) {
				Debug.Log ("UpdateDataFields: Couldn't load portrait image '" + image + "', setting to anonymous image.");
				defPortrait = PortraitManager.IsFemaleCharacter (personId) ? _anonymousPortraitFemale : _anonymousPortrait;
			}
		}
		_portrait.sprite = defPortrait;
	}

	/// <summary>
	/// Returns whichever label it made visible. A null or empty name shows the separate
	/// unknown-person label instead of the name label.
	/// </summary>
	public GameObject SetNameLabelHeader (string name)
	{
		// Shows the string as a presonal id in the name label OR just shows "unknonw".
		if (string.IsNullOrEmpty (name)) {
			_unknownPersonLabel.gameObject.SetActive (true);
			_nameLabel.gameObject.SetActive (false);

			return _unknownPersonLabel.gameObject;
		} else {
			_unknownPersonLabel.gameObject.SetActive (false);

			_nameLabel.text = name;
			_nameLabel.gameObject.SetActive (true);

			return _nameLabel.gameObject;
		}
	}

	private void SetLabelDateOfBirth (string dateOfBirth)
	{
		_birthdayLabel.text = dateOfBirth;
	}

	private void SetLabelOccupation (string occupation)
	{
		_occupationLabel.text = occupation;
	}

	private void SetLabelResidence (string residence)
	{
		// The old text is unregistered before it is replaced and the new text registered after, so
		// NameResolver never tracks names that are no longer shown.
		NameResolver.Instance.UnregisterOccurrences (_residenceLabel);
		_residenceLabel.text = residence;
		NameResolver.Instance.RegisterAndUpdateNames (_residenceLabel, NameOccurrence.DocumentType.Neither);
	}

	private void SetLabelRelationship (string relationship)
	{
		NameResolver.Instance.UnregisterOccurrences (_relationshipLabel);
		_relationshipLabel.text = relationship;
		NameResolver.Instance.RegisterAndUpdateNames (_relationshipLabel, NameOccurrence.DocumentType.Neither);
	}

	/// <summary>
	/// Shows the profile from the given id in the profiler. This includes main relevant data available to the player
	/// as well as the profile UI.
	/// </summary>
	/// <param name="personId">The person's ID.</param>
	/// <param name="name">Name.</param>
	/// <param name="fileNumber">Filenumber.</param>
	/// <param name="portrait">Portrait.</param>
	/// <param name="dateOfBirth">Date of Birth.</param>
	/// <param name="residence">Residence.</param>
	/// <param name="occupation">Occupation.</param>
	public void ShowProfile (string personId, string name, long nameUpdateStateId, string fileNumber,
	                         string portrait, long portraitUpdateStateId, Sprite defaultPortrait,
	                         string dateOfBirth, long dateUpdateStateId,
	                         string residence, long residenceUpdateStateId, string occupation, long occupationUpdateStateId,
	                         string relationship, long relationshipUpdateStateId, bool isTarget)
	{
		// Set the main info
		GameObject profileLabel = SetNameLabelHeader (name);
		SetFilenumberLabelInHeader (fileNumber);
		SetProfileImage (portrait, defaultPortrait, personId);
		SetLabelDateOfBirth (dateOfBirth);
		SetLabelOccupation (occupation);
		SetLabelResidence (residence);
		SetLabelRelationship (relationship);
		// Hides every other person's panel so that only this person's panel is visible.
		ShowDataLabels (personId);
		// Must be set before the category steps below, which read the shown person's panel.
		_personCurrentlyShown = personId;

		CloseProfileImageSelectionWindow ();
		// Also refreshes which tabs are clickable for this person before one of them is selected.
		int firstCategory = GetFirstNonEmptyDataCategory (personId);
		ShowDataCategory (firstCategory);
		SetProfileHeaderActive (true);

	}

	/// <summary>
	/// Calls the toggle only when the picker is open, so calling this while it is closed does
	/// nothing.
	/// </summary>
	public void CloseProfileImageSelectionWindow ()
	{
		if (_isProfilImageManagerOpen) {
			ToggleProfileImageManager ();
		}
	}

	private void CreateProfileImageManagerPortraits ()
	{
		// Old grid icons are destroyed here too; the destruction finishes at frame end, before a
		// later opening tween can rebuild them.
		_portraits.Clear ();
		foreach (Transform child in _profileImageContainer) {
			GameObject.Destroy (child.gameObject);
		}

		// Any exception while reading the person's portraits, such as a missing person, is caught
		// and logged, and the list stays empty.
		if (_personCurrentlyShown != null) {
			try {
				List<Person.DataEntry> portraitImages =
					Cosmos.GetInstance ().GetPerson (_personCurrentlyShown).GetData (Person.BaseData.Portrait);

				for (int i = 0; i < portraitImages.Count; i++) {
					_portraits.Add (Resources.Load<Sprite> ("Portraits/" + portraitImages [i].Text));
				}
			} catch (Exception) {
				Debug.LogWarning ("No profile image found for person " + _personCurrentlyShown);
			}
		}

	}

	// Enables the UI header.
	private void SetProfileHeaderActive (bool active)
	{
		_profilerNameHeader.SetActive (active);
		_profilerBaseCategoryHeader.SetActive (active);
	}

	/// <summary>
	/// Returns at once if no panel has been created yet.
	/// </summary>
	private void ShowDataLabels (string personId)
	{
		if (_personalProfileCategories == null)
			return;
		foreach (var keyPair in _personalProfileCategories) {
			keyPair.Value.gameObject.SetActive (keyPair.Key == personId);
		}
	}

	// Updates the field with the passed in taskId to the entered solutionText.
	public void UpdateTaskAnswer (uint taskId, string solutionText)
	{
		Image imageEntry;
		if (!TaskEntryImages.TryGetValue (taskId, out imageEntry)) {
			Debug.LogWarning ("UpdateTaskAnswer: Trying to update a task which is non present at the profiler's ui.");		
			return;
		}
                
		// An empty answer leaves the old text. Otherwise the text goes to the second Text under
		// the entry, so each entry needs at least two.
		if (!String.IsNullOrEmpty (solutionText)) {
			imageEntry.GetComponentsInChildren<Text> () [1].text = solutionText;
		}
	}

	// Sets the entry to display closed status of entry.
	public void MarkTaskAsInactive (uint taskId)
	{
		Image imageEntry;
		if (!TaskEntryImages.TryGetValue (taskId, out imageEntry)) {
			Debug.LogWarning ("UpdateTaskAnswer: Trying to update a task which is non present at the profiler's ui.");		
			return;
		}
                
		SetMainAndOutlineColors (imageEntry, _inactiveColor, _inactiveColorOL);
		// A cleared flag makes the highlight, hover and reset methods skip this slot, so it keeps
		// its inactive colours.
		TaskEntryIsActive [taskId] = false;
	}

	/// <summary>
	/// b shows or hides an overlay covering everything but the profiler; GreyEverythingOut below
	/// covers the whole screen.
	/// </summary>
	public void GreyEverythingOutButProfiler (bool b)
	{
		GreyOutTool.GetInstance ().ShowOverlay (GreyOutTool.Area.AllButProfiler, b);
	}

	public void GreyEverythingOut (bool b)
	{
		GreyOutTool.GetInstance ().ShowOverlay (GreyOutTool.Area.All, b);
	}

	/// <summary>
	/// Shows the drag'giness of the new_task graphic.
	/// </summary>
	/// <param name="image">Task entry image.</param>
	public void PlayNewTaskAnimation (Image image)
	{
		// Plays the animation on the first ToolIconAnimator under the image, inactive ones
		// included; without one nothing happens.
		var registration = image.gameObject.GetComponentsInChildren<ToolIconAnimator> (true);
		if (registration != null && registration.Length >= 1) {
			ToolIconAnimator regComp = registration [0];
			regComp.PlayBlazeAnimation ();
		}
	}

	/// <summary>
	/// Stops the animation of the new_task graphic.
	/// </summary>
	/// <param name="taskId">Task identifier.</param>
	public void StopNewTaskAnimation (uint taskId)
	{
		Image imageEntry;
		if (!TaskEntryImages.TryGetValue (taskId, out imageEntry)) {
			Debug.LogWarning ("StopNewTaskAnimation: Trying to stop animation of a task which is non present at the profiler's ui.");		
			return;
		}		
	}

	/// <summary>
	/// Highlights all active DropSlots
	/// </summary>
	public void HighlightDropSlot ()
	{			
		// Every image key must also be in TaskEntryIsActive, or the indexer throws.
		foreach (uint taskEntry in TaskEntryImages.Keys) {
			if (TaskEntryIsActive [taskEntry]) {
				SetMainAndOutlineColors (TaskEntryImages [taskEntry], _highlightColor, _highlightColorOL);
			}
		}
	}

	public void PlayDropSlotHoveredAnimation (uint taskIdHovered)
	{
		// Throws if the id is missing from either dictionary.
		if (TaskEntryIsActive [taskIdHovered]) {
			SetMainAndOutlineColors (TaskEntryImages [taskIdHovered], _mouseoverColor, _mouseoverColorOL);
		}
	}

	public void StopDropSlotHoveredAnimation (uint taskIdHovered)
	{
		if (TaskEntryIsActive [taskIdHovered]) {
			SetMainAndOutlineColors (TaskEntryImages [taskIdHovered], _highlightColor, _highlightColorOL);
		}
	}

	/// <summary>
	/// Resets the color of all DropSlots
	/// </summary>
	public void StopDropSlotAnimation ()
	{
		foreach (uint taskEntry in TaskEntryImages.Keys) {
			if (TaskEntryIsActive [taskEntry]) {
				SetMainAndOutlineColors (TaskEntryImages [taskEntry], _defaultColor, _defaultColorOL);
			}
		}
	}

	/// <summary>
	/// The image must carry an Outline component for the outline colour to be set.
	/// </summary>
	private void SetMainAndOutlineColors (Image image, Color mainColor, Color outlineColor)
	{
		image.color = mainColor;
		image.GetComponent<Outline> ().effectColor = outlineColor;
	}

	/// <summary>
	/// The manager is activated in both directions and deactivated only when the closing tween
	/// finishes. The background's x scale tweens 1→0 when closing and 0→1 when opening, over 0.3 s,
	/// ignoring time scale.
	/// </summary>
	private void ToggleProfileImageManager ()
	{
        
		_profileImageManager.SetActive (true);
		CreateProfileImageManagerPortraits ();
		FloatTween floatTween = new FloatTween {
			duration = 0.3f,
			startFloat = 1.0f,
			targetFloat = 0.0f
		};

		// Closing fades the icons out at once and leaves deactivation to the finish callback.
		if (_isProfilImageManagerOpen) {
			_isProfilImageManagerOpen = false;

			ToggleProfileImages ();
			floatTween.AddOnFinishCallback (DisableProfileImageManager);
		} else {
			// Opening builds and shows the icons only after the background has finished growing.
			_isProfilImageManagerOpen = true;

			floatTween.startFloat = 0.0f;
			floatTween.targetFloat = 1.0f;
			floatTween.AddOnFinishCallback (ToggleProfileImages);
		}
		floatTween.AddOnChangedCallback (SetChangeBG);
		floatTween.ignoreTimeScale = true;
		// StartTween on the shared runner replaces a tween that is still running, so a quick
		// reopen takes over from a closing animation.
		_floatTweenRunnerSpacing.StartTween (floatTween);
	}

	private void SetChangeBG (float value)
	{
		_profileImageManagerBG.transform.localScale = new Vector3 (
			value,
			_profileImageManagerBG.transform.localScale.y,
			_profileImageManagerBG.transform.localScale.z);
	}

	/// <summary>
	/// Finish callback of the opening tween; when the picker is closed it only fades the grid out.
	/// </summary>
	private void ToggleProfileImages ()
	{
		if (_isProfilImageManagerOpen) {
			for (int i = 0; i < _portraits.Count; i++) {
				// Icons are added only while the container holds fewer children than there are
				// portraits. Starting empty with 3 portraits, one icon is made for each.
				if (_portraits.Count > _profileImageContainer.childCount) {
					GameObject image = GameObject.Instantiate (_profileIconPrefab);
					image.GetComponent<Image> ().sprite = _portraits [i];

					// Only an icon created into an empty container gets the grey outline, which
					// marks the first portrait. Each icon's click reads its sprite's name at click
					// time and passes it to ChangeProfileImage.
					if (_profileImageContainer.childCount == 0) {
						Outline outline = image.AddComponent<Outline> ();
						outline.effectColor = new Color (0.314f, 0.314f, 0.314f);
						outline.effectDistance = new Vector2 (4, -4);
					}

					// ID is added for accurate change of an image clicked on the persons profile
					image.GetComponent<Button> ().onClick.AddListener (() => ChangeProfileImage (image.GetComponent<Image> ().sprite.name));

					UnityQuery.GameObjects.SetParent (image, _profileImageContainer);
					image.transform.localScale = new Vector3 (1, 1, 1);

				}
				FadeProfileImagesGrid (true);
			}
		} else {
			FadeProfileImagesGrid (false);
		}
	}

	/// <summary>
	/// Fading in sets the icons to white and fades the scrollbar handle to full alpha over 0.3 s;
	/// fading out cross-fades icons and handle to zero alpha over 0.05 s.
	/// </summary>
	private void FadeProfileImagesGrid (bool fadeIn)
	{
		if (fadeIn) {
			foreach (Transform child in _profileImageContainer) {
				child.GetComponent<Image> ().color = Color.white;
			}
			_gridScrollbarHandle.GetComponent<Image> ().CrossFadeAlpha (1.0f, 0.3f, false);
		} else {
			foreach (Transform child in _profileImageContainer) {
				child.GetComponent<Image> ().CrossFadeAlpha (0.0f, 0.05f, false);
			}
			_gridScrollbarHandle.GetComponent<Image> ().CrossFadeAlpha (0.0f, 0.05f, false);
		}
	}

	private void DisableProfileImageManager ()
	{
		_profileImageManager.SetActive (false);
	}

	/// <summary>
	/// Always toggles the picker first, which closes it after an icon click. Choosing the portrait
	/// already shown changes nothing else.
	/// </summary>
	public void ChangeProfileImage (string imageName)
	{

		ToggleProfileImageManager ();
		if (imageName != _portrait.sprite.name) {
			// No default sprite or person id is passed, so the sprite is loaded by name, and a
			// failed load falls back through an empty person id.
			SetProfileImage (imageName);

			Person person = Cosmos.GetInstance ().GetPerson (_personCurrentlyShown);

			// Update bookmark image
			GetComponent<ProfilerRelationshipPresenter> ().UpdateBookmarkImage (_personCurrentlyShown, imageName, person.DefaultPortraitRelationshipBookmark);

			// Put chosen portrait into the first position for entry per the case of saving this portrait as default.
			List<Person.DataEntry> portraits = person.GetData (Person.BaseData.Portrait);

			// Search for the entry of the chosen portrait ID
			for (int i = 0; i < portraits.Count; i++) {
				// Moves the chosen entry to the front, e.g. [A, B, C] with C chosen becomes [C, A,
				// B], so it is first when the portrait list is read later.
				if (portraits [i].Text == imageName) {

					Person.DataEntry temp = portraits [i];
					person.GetData (Person.BaseData.Portrait).RemoveAt (i);
					person.GetData (Person.BaseData.Portrait).Insert (0, temp);
				}
			}

			// Runs after the reorder so other views pick up the new first portrait.
			PortraitManager.GetInstance ().UpdateAllPortraits (person.Id);
		}
	}
}
