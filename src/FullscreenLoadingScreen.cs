using UnityEngine;
using UnityEngine.Events;

public class FullscreenLoadingScreen : MonoBehaviour
{
    public static FullscreenLoadingScreen Instance { get; private set; }

    public void Show(float fadeTime, AsyncOperation operation, UnityAction onLoaded)
    {
        throw new System.NotImplementedException();
    }
}
