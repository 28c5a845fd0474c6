/*
 * Turns a UI area into a slot for a dragged update, registered in a static map from drop id to
 * each live slot with that id. States registered for an id reach all its slots: correct states go
 * into a list, and one extra state serves any non-matching update. Each frame, Update records
 * whether the slot is on screen in its document's open viewer, which feeds IsAnyDropVisible and
 * highlighting. A drop types the update's text, spins a loading circle, then marks the chosen
 * state dropped and ticks the flow controller, with a static flag letting one drop run at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Linq;
using System;
using TMPro;
using System.Collections.Generic;
using Orwell.Applications;
using Orwell.Documents;

public class UpdateDrop : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	public string _dropId;

	/// <summary>
	/// The state returned for an update that matches no correct state; it is marked dropped too,
	/// and only the sound differs.
	/// </summary>
	UpdateDropRepeatableState WrongUpdateDroppedState;

	public TextMeshProUGUI _updateTextLabel;
	public GameObject _errorLabelObject;
	public DropSlotCircleAnimation _loadingAnimation;

	readonly static float CIRCLE_LOADING_ANIMATION_DURATION = 2.5f;

	[SerializeField] private Document _document;

	/// <summary>
	/// White at alpha 69/255 (about 27%) marks slots while an update is dragged; hovering raises it
	/// to 168/255 (about 66%).
	/// </summary>
	private static readonly Color COLOR_WHILE_DRAGGING = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 69.0f / 255.0f);
    private static readonly Color COLOR_WHILE_HOVERING = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 168.0f / 255.0f);
	public static readonly float DROP_HIGHLIGHTING_DELAY = 0.5f;

	private Image _image;
	/// <summary>
	/// Parent saved by PutAboveOverlay(true) so that PutAboveOverlay(false) can move the slot back.
	/// </summary>
	private Transform _parent;

	/// <summary>
	/// Holds one entry per visible slot, not per id: two visible slots with the same id give two
	/// entries, and hiding one removes only one, so IsAnyDropVisible stays true.
	/// </summary>
	static List<string> VisibleDrops = new List<string>();
	static GameObject _overlayReparentTarget;
	/// <summary>
	/// Static, so while any slot runs its drop coroutine, every other drop on any slot is ignored.
	/// </summary>
	static bool _isDropProcessing = false;
	/// <summary>
	/// True while this slot's drop holds _isDropProcessing, so hiding the slot can release it.
	/// </summary>
	bool _isProcessingOwnDrop = false;
	
	private GameObject OverlayReparentTarget
	{
		get
		{
			// Unity's == treats a destroyed object as null, so the lookup runs again after the
			// target is destroyed; GameObject.Find only finds active objects, so the result stays
			// null while the target is inactive.
			if(_overlayReparentTarget == null)
			{
				_overlayReparentTarget = GameObject.Find("grey_out_everything_but_evaluation");
			}
			return _overlayReparentTarget;
		}
	}

	// STATICS

	static Dictionary<string, List<UpdateDrop>> Instances = new Dictionary<string, List<UpdateDrop>>();

    public static bool IsAnyDropVisible()
    {
        return VisibleDrops.Count != 0;
    }

    private bool _fulfilledOnce = false;

    /// <summary>
    /// Latches: once any correct state reports ConditionsMet, the result stays true even if those
    /// conditions later change; with no correct states it is false.
    /// </summary>
    public bool FulfilledOnce
    {
        get
        {
            if (_fulfilledOnce)
            {
                return true;
            }

            if (CorrectDropStates == null)
            {
                return false;
            }

            for (int i = 0; i < CorrectDropStates.Count; i++)
            {
                if (CorrectDropStates[i].ConditionsMet)
                {
                    _fulfilledOnce = true;
                    return true;
                }
            }
            return false;
        }
    }

    [SerializeField]
    private bool _dontRepeat = false;

    /// <summary>
    /// Copied into each correct state when it is registered, so setting it later does not change
    /// states already added.
    /// </summary>
    public bool DontRepeat
    {
        set
        {
            _dontRepeat = value;
        }
    }

    public List<UpdateDropRepeatableState> CorrectDropStates = new List<UpdateDropRepeatableState>();

	public bool _becameVisible = false;

    /// <summary>
    /// Keeps VisibleDrops in step when the object is hidden without Update seeing it become
    /// invisible. Only a slot that added its id removes one, so a visible sibling keeps its entry.
    /// </summary>
    void OnDisable()
    {
        // Hiding the slot stops its drop coroutine before it can release the shared flag.
        if (_isProcessingOwnDrop)
        {
            _isDropProcessing = _isProcessingOwnDrop = false;
        }
        if (_becameVisible)
        {
            VisibleDrops.Remove(_dropId);
        }
        _becameVisible = false;
    }

    /// <summary>
    /// Removes only this slot, so sibling slots that are still alive keep theirs; the id goes with
    /// its last slot.
    /// </summary>
    void OnDestroy()
    {
        List<UpdateDrop> drops = GetUpdateDrop(_dropId);
        if (drops != null && drops.Remove(this) && drops.Count == 0)
        {
            Instances.Remove(_dropId);
        }
    }

    void Update()
    {
        // _becameVisible makes the add and the remove happen once per visible stretch, so this
        // slot contributes exactly one entry while it shows.
        if (IsVisible())
        {
            if (!_becameVisible)
            {
                _becameVisible = true;
                VisibleDrops.Add(_dropId);
                
                Debug.LogError("IsAnyDropVisible ? VisibleDrops.Count: " + VisibleDrops.Count);
                for (int i = 0; i < VisibleDrops.Count; i++)
                {
                    Debug.LogError("visible drop: " + VisibleDrops[i]);
                }
            }
        }
        else
        {
            if(_becameVisible)
            {
                VisibleDrops.Remove(_dropId);
            }
            _becameVisible = false;
        }
    }

    static List<UpdateDrop> GetUpdateDrop(string dropId)
	{
		List<UpdateDrop> drops = null;
		// Leaves drops null when no slot has registered this id.
		Instances.TryGetValue(dropId, out drops);
		return drops;
	}

    /// <summary>
    /// Each slot registered under the state's drop id gets the same state object, so slots sharing
    /// an id share states. Slots register in Awake, so a state registered before any slot with its
    /// id exists is only logged and lost.
    /// </summary>
    public static void RegisterDropState(UpdateDropRepeatableState updateDropRepeatable, bool isCorrectUpdate)
    {
        List<UpdateDrop> drops = GetUpdateDrop(updateDropRepeatable.DropId);

        if(drops != null)
        {
            for (int i = 0; i < drops.Count; i++)
            {
                drops[i].AddDropState(updateDropRepeatable, isCorrectUpdate);
            }
        }
        else
        {
            Debug.LogWarning("Can't find any UpdateDrops for the update drop id '" + updateDropRepeatable.DropId + "'.");
        }
    }

    void AddDropState(UpdateDropRepeatableState state, bool isCorrectUpdate)
    {
        if (isCorrectUpdate)
        {
            CorrectDropStates.Add(state);
            state.DontRepeat = _dontRepeat;
        }
        else
        {
            if (WrongUpdateDroppedState != null)
            {
                Debug.LogError(this + ": You are trying to register another wrong update state. This is not expected. WrongUpdateDroppedState: " + WrongUpdateDroppedState);
            }
            // A second wrong state replaces the first after the log.
            WrongUpdateDroppedState = state;
        }
    }

    // STATICS

    public static void HighlightActiveDrops(bool b)
	{
		// Acts only on slots that are active and on screen now; true tints them, shows the tooltip
		// and lifts them above the overlay, and false undoes that.
		foreach (var list in Instances.Values)
		{
			for (int i = 0; i < list.Count; i++)
			{
				var drop = list[i];
				if (drop.gameObject.activeInHierarchy && drop.IsVisible())
				{
					drop.HighlightArea(b);
					drop.ShowDropTooltip(b);
					drop.PutAboveOverlay(b);
				}
			}
		}
	}

	public static List<Image> GetActiveDropImages()
	{
		List<Image> activeDropImages = new List<Image>();
		foreach (var list in Instances.Values)
		{
			for (int i = 0; i < list.Count; i++)
			{
				var drop = list[i];
				if (drop.gameObject.activeInHierarchy && drop.IsVisible())
				{
					activeDropImages.Add(drop._image);
				}
			}
		}
		return activeDropImages;
	}

	// NORMALS

	void Awake()
	{
		List<UpdateDrop> drops = null;
		Debug.Log("Adding an update drop with id to the dictionary: " + _dropId);
		// Several slots may share one id, and each is added to the same list; _dropId must be set
		// before Awake, as a null key makes TryGetValue throw.
		if (!Instances.TryGetValue(_dropId, out drops))
		{
			drops = new List<UpdateDrop>();
       		Instances.Add(_dropId, drops);
		}	

		drops.Add(this);
	}

	void Start()
	{
		_image = GetComponent<Image>();
		// Slots start fully transparent; only dragging and hovering give them a colour.
		_image.color = Color.clear;
	}

	// INPUT

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Without a dragged update, hovering leaves the slot's colour untouched.
		if (ApplicationManager.DragUpdateTool.UpdateDragged == null)
		{
			return;
		}

		_image.color = COLOR_WHILE_HOVERING;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (ApplicationManager.DragUpdateTool.UpdateDragged == null)
		{
			return;
		}
		_image.color = COLOR_WHILE_DRAGGING;
	}

	public void OnDrop(PointerEventData eventData)
	{
		// The coroutine runs on this slot, so disabling the slot stops it; OnDisable then releases
		// the shared flag.
		StartCoroutine(OnDropRoutine());
	}	

	System.Collections.IEnumerator OnDropRoutine()
	{
		_image.color = Color.clear;

		if (!WasAnUpdateDragged())
		{
			yield break;
		}

		if (_isDropProcessing)
		{
			yield break;
		}

		_isDropProcessing = _isProcessingOwnDrop = true;

		// Chosen now, from the update dragged at drop time, before the animations yield.
		UpdateDropRepeatableState drop = GetFulfilledUpdateDrop();

		ShowErrorLabelInsideDrop(false);
		ShowTypingLabelInsideDrop(true);

		ApplicationManager.DragUpdateTool.DroppedOntoSlot = true;
		UpdateDrag update = ApplicationManager.DragUpdateTool.UpdateDragged;
        string animatedText = NameResolver.Instance.GetUpdatedNames(update.UpdateText, null);

        yield return StartCoroutine(ShowTypingAnimation(animatedText));

        yield return StartCoroutine(ShowSearchingAnimation());

        ShowErrorLabelInsideDrop(true);
        ShowTypingLabelInsideDrop(false);

        Debug.LogError("a");
        if (drop != null)
        {
            Debug.LogError("b");
            // A non-matching update reaches this branch too, through the wrong state; both
            // outcomes mark the state dropped and tick the flow controller, and only the sound
            // differs.
            if (drop == WrongUpdateDroppedState)
            {
                Debug.LogError("c");
                AudioPlayer.PlaySoundForEvent(AudioEvent.DropSlotError);
            }
            else
            {
                Debug.LogError("d");
                AudioPlayer.PlaySoundForEvent(AudioEvent.DropSlotCorrect);
            }
            drop.CorrectUpdateDropped = true;
            FlowFSMController.GetInstance().Tick();
        }
        else
        {
            // Reached only when no correct state matched and no wrong state was registered; then
            // only the animations happen.
            Debug.LogError(this + ": There is no else case registered handling dropping a wrong update.");
        }

        // Skipped if the coroutine is stopped part way, for example when the object is disabled;
        // OnDisable releases the flag then.
        _isDropProcessing = _isProcessingOwnDrop = false;
    }

	/// <summary>
	/// Types one character every 0.05 s. Once the text first overflows, the label switches to
	/// Truncate and each step also drops the first character, so the text scrolls left and shows
	/// its newest part. Example: a label that fits 30 characters, typing 40, overflows at the 31st,
	/// and from then on each new character pushes out the oldest.
	/// </summary>
	System.Collections.IEnumerator ShowTypingAnimation(string updateText)
	{
		_updateTextLabel.text = string.Empty;
		bool removeFirstChar = false;
		
		_updateTextLabel.overflowMode = TextOverflowModes.Overflow;
		_updateTextLabel.enableWordWrapping = true;

		for (int i = 0; i < updateText.Length; i++)
		{
			_updateTextLabel.text += updateText[i];
			// Forces a layout pass so that firstOverflowCharacterIndex reflects the character just
			// appended.
			Canvas.ForceUpdateCanvases();

			if (_updateTextLabel.firstOverflowCharacterIndex != -1)
			{
				removeFirstChar = true;
				_updateTextLabel.overflowMode = TextOverflowModes.Truncate;
			}
			if (removeFirstChar) _updateTextLabel.text = _updateTextLabel.text.Remove(0, 1);
			yield return new WaitForSeconds(0.05f);
		}
		if (removeFirstChar) _updateTextLabel.text = _updateTextLabel.text.Remove(0, 1);
	}

	void ShowTypingLabelInsideDrop(bool show)
	{
		_updateTextLabel.enabled = show;
	}

	void ShowErrorLabelInsideDrop(bool show)
	{
		if (_errorLabelObject != null)
		{
			_errorLabelObject.SetActive(show);
		}
	}

	System.Collections.IEnumerator ShowSearchingAnimation()
	{
		// Splits the duration constant into 18 steps of 2.5 / 18, about 0.139 s each.
		yield return StartCoroutine(_loadingAnimation.ShowRotationAnimationRoutine(18, CIRCLE_LOADING_ANIMATION_DURATION / 18.0f));
	}

    public float GetDropWidth()
    {
        RectTransform t = (this.transform as RectTransform);
        return t.sizeDelta.x;
    }

	void HighlightArea(bool b)
	{
		if (b)
		{
			_image.color = COLOR_WHILE_DRAGGING;
		}
		else
		{
			_image.color = Color.clear;
		}
	}
	
	/// <summary>
	/// Treats the position as the top-left corner, scales the size by the tooltip's factors, and
	/// returns the corners clockwise from bottom-left. Example: position (100, 200), size (50, 20)
	/// and factors 1 give (100, 180), (100, 200), (150, 200), (150, 180).
	/// </summary>
	public Vector2[] GetDropBounds()
	{
		RectTransform t = (this.transform as RectTransform);
		Vector2 pos = t.position;
		
		Vector2 p3 = new Vector2(pos.x + t.sizeDelta.x * ToolTip.Instance.currentXScaleFactor , pos.y);
		Vector2 p1 = new Vector2(pos.x, pos.y  - t.sizeDelta.y *  ToolTip.Instance.currentYScaleFactor);
		Vector2 p2 = new Vector2(p3.x, p1.y);
		Vector2 p4 = new Vector2(p1.x, pos.y);
		
		return new Vector2[] { p1, p4, p3, p2 };
	}

	void ShowDropTooltip(bool b)
	{
	}

	void PutAboveOverlay(bool b)
	{
		if(b)
		{
			_parent = transform.parent;
			transform.SetParent(OverlayReparentTarget.transform);
			transform.SetAsLastSibling();
		}
		else
		{
			transform.SetParent (_parent);
			transform.SetAsLastSibling();
		}
	}

	bool IsCorrectDropArea(DragChunkTool chunk)
	{
		if (chunk == null)
		{
			return false;
		}

		return true;
	}

	bool WasAnUpdateDragged()
	{
		return ApplicationManager.DragUpdateTool.UpdateDragged != null;
	}

	/// <summary>
	/// Returns the first correct state whose profile equals the dragged update's profile id,
	/// otherwise the wrong state, which is null if none was registered.
	/// </summary>
	UpdateDropRepeatableState GetFulfilledUpdateDrop()
	{
		UpdateDrag update = ApplicationManager.DragUpdateTool.UpdateDragged;
        Debug.LogError("dropped update: " + update.UpdateProfileStateId);
        for (int i = 0; i < CorrectDropStates.Count; i++)
		{
            Debug.LogError("checking whether this is the correct update: " + CorrectDropStates[i].CorrectUpdateProfile + " == " + update.UpdateProfileStateId + " ?");
            if (CorrectDropStates[i].CorrectUpdateProfile == update.UpdateProfileStateId)
			{
                Debug.LogError("found CorrectDropStates: " + CorrectDropStates[i]);
                return CorrectDropStates[i];
            }
        }
        Debug.LogError("not found, returning: " + WrongUpdateDroppedState);
        return WrongUpdateDroppedState;
	}

    /// <summary>
    /// Visible means the slot has a document, the app for that document type exists, is open and is
    /// showing that document now, and the slot's centre lies on screen inside that app's content
    /// rect. Any other document type gives false.
    /// </summary>
    private bool IsVisible()
    {
        RectTransform rectTransform = null;

        if (_document == null)
        {
            return false;
        }

        if (_document._documentType == Document.DocumentType.Website || _document._documentType == Document.DocumentType.WebsiteHeader)
        {
            Orwell.Applications.Reader reader = ApplicationManager.Reader;

            if (reader == null)
            {
                return false;
            }
            
            if(!ApplicationManager.GetInstance().IsOpened(reader))
            {
                return false;
            }

            if(!reader.DocumentOrPersonCurrentlyVisible(_document))
            {
                return false;
            }

            rectTransform = reader.WebsitePresenter._websiteParent;
        }
        else if (_document._documentType == Document.DocumentType.Mail || _document._documentType == Document.DocumentType.Chat)
        {
            Listener listener = ApplicationManager.Listener;

            if (listener == null)
            {
                return false;
            }
            
            if(!ApplicationManager.GetInstance().IsOpened(listener))
            {
                return false;
            }

            if(!listener.DocumentOrPersonCurrentlyVisible(_document))
            {
                return false;
            }

            rectTransform = listener.MailPresenter._mailParent;
        }
        else if (_document._documentType == Document.DocumentType.InsiderDocument)
        {
            Orwell.Applications.Insider insider = ApplicationManager.Insider;

            if (insider == null)
            {
                return false;
            }

            if (!ApplicationManager.GetInstance().IsOpened(insider))
            {
                return false;
            }

            if (!insider.DocumentOrPersonCurrentlyVisible(_document))
            {
                return false;
            }

            rectTransform = insider.DocumentPresenter._websiteParent;
        }
        
        if (rectTransform == null)
        {
            return false;
        }

        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, GetChunkPositionCenter(), null);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(GetChunkRect().position, 5f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(GetChunkPositionCenter(), 5f);
    }

    private Vector2 GetChunkPositionCenter()
    {
        RectTransform chunkRect = GetChunkRect();
        // Centre from the top-left position: half the width to the right and half the height down,
        // both scaled. Position (100, 200), size (50, 20) and factors 1 give (125, 190).
        return new Vector2(chunkRect.position.x + chunkRect.sizeDelta.x * 0.5f * ToolTip.Instance.currentXScaleFactor, chunkRect.position.y - chunkRect.sizeDelta.y * 0.5f * ToolTip.Instance.currentYScaleFactor);
    }

    private RectTransform GetChunkRect()
    {
        return this.transform as RectTransform;
    }
    
    public void SetDocument()
    {
        // GetComponentsInParent starts at this object and walks up, including inactive objects, so
        // index 0 is the nearest document; until one is set, IsVisible returns false.
        Document[] documents = this.GetComponentsInParent<Document>(true);
        if (documents != null && documents.Length > 0)
        {
            _document = documents[0];
        }
        else
        {
            Debug.LogWarning("no document and no online presence for update drop with id: '" + _dropId + "' in parent of go with name: '" + this.gameObject.name + "' found. Probably an update drop in a chat message or evaluation tool?");
        }
    }
}
