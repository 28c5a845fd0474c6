using TMPro;
using UnityEngine;

/// <summary>
/// Counts the flow events the player has handled and shows the count in the game's header.
/// </summary>
public class FlowEventManager : MonoBehaviour
{
	private static FlowEventManager _instance;

	public GameObject _counter;
	public TextMeshProUGUI _counterLabel;

	private int _handledEvents;

	public static FlowEventManager GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void HandleEvent(bool handled)
	{
		if (handled)
		{
			_handledEvents++;
			_counterLabel.text = _handledEvents.ToString();
		}
	}

	public void ShowCounterInUI(bool show)
	{
		_counter.SetActive(show);
	}
}
