using UnityEngine;

/// <summary>
/// The news ticker at the top of the desktop.
/// </summary>
public class TickerTool : MonoBehaviour
{
    public GameObject _ticker;

    public void HideTicker()
    {
        _ticker.SetActive(false);
    }
}
