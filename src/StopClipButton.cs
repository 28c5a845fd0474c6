using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stops the document music that its play button started.
/// </summary>
[RequireComponent(typeof(Button))]
public class StopClipButton : MonoBehaviour
{
    public void ActivateButton(bool enabled)
    {
        throw new System.NotImplementedException();
    }
}
