/*
 * Plays a document's music clip from a required button and an optional second button, swapping
 * interactability with an optional stop button. Start wires both buttons' clicks to StartMusic,
 * gives the second button hover handling through an added EventTrigger, and registers this
 * component on the parent Document. Enabling the object makes the play buttons interactable again,
 * and ResetButton also disables the stop button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Orwell.Documents;

[RequireComponent(typeof(Button))]
public class PlayClipButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public AudioClip _musicClip;
	public StopClipButton _stopButton;

	Button _button;
	/// <summary>
	/// Cached lookup; RequireComponent guarantees a Button on this object.
	/// </summary>
	private Button Button
	{
		get
		{
			if(_button == null)
			{
				_button = GetComponent<Button>();
			}

			return _button;
		}
	}

	public Button _additionalButton;

	Document _document;
	/// <summary>
	/// Nearest Document on this object or its parents; Start dereferences it, so one must exist.
	/// </summary>
	private Document Document
	{
		get
		{
			if(_document == null)
			{
				_document = GetComponentInParent<Document>();
			}

			return _document;
		}
	}

	void Start()
	{
		//button play
		Button.onClick.AddListener(new UnityEngine.Events.UnityAction(StartMusic));

		//button play 2
		if(_additionalButton != null)
		{
			_additionalButton.onClick.AddListener(new UnityEngine.Events.UnityAction(StartMusic));

			//add hover on start
			EventTrigger trigger = _additionalButton.gameObject.AddComponent<EventTrigger>();
			// Forwards pointer enter and exit on the second button to this class's handlers, so
			// hovering either button sets the same cursor.
			var entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data) => { OnPointerEnter((PointerEventData)data); });
			trigger.triggers.Add(entry);

			entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener((data) => { OnPointerExit((PointerEventData)data); });
			trigger.triggers.Add(entry);
		}

		//register in document
		Document._playClipButton = this;
	}

	void OnEnable()
	{
		ActivateButton(true);
	}

	public void ActivateButton(bool enabled)
	{
		Button.interactable = enabled;

		if(_additionalButton != null)
		{
			_additionalButton.interactable = enabled;
		}
	}

	public void ResetButton()
	{
		ActivateButton(true);
		// The stop button is optional, as in StartMusic.
		if(_stopButton != null)
		{
			_stopButton.ActivateButton(false);
		}
	}

	void StartMusic()
	{
		AtmoController.GetInstance().PlayDocumentMusic(_musicClip, false, this);

		// Without a stop button, the play buttons stay interactable after a click.
		if(_stopButton != null)
		{
			_stopButton.ActivateButton(true);
			ActivateButton(false);
		}

		// Restores the normal cursor after the click, as leaving the button does.
		CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.Normal, false);	
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
	{
		CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.LinkHovered, false);
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.Normal, false);
	}
}
