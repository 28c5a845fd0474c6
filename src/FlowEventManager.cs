using UnityEngine;

public class FlowEventManager : MonoBehaviour
{
	public static FlowEventManager GetInstance()
	{
		throw new System.NotImplementedException();
	}

	public void HandleEvent(bool b)
	{
		throw new System.NotImplementedException();
	}

	public void ShowCounterInUI(bool show)
	{
		throw new System.NotImplementedException();
	}
}
