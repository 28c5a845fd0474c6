using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the intro and game scenes in the background while the main menu is open, and lets them
/// activate when asked.
/// </summary>
public class GameSceneLoader : MonoBehaviour
{
    public static GameSceneLoader Instance { get; private set; }

    public static AsyncOperation LoadingGameSceneOperation { get; private set; }
    public static AsyncOperation LoadingIntroSceneOperation { get; private set; }

    public void ActivateGameScene()
    {
        throw new System.NotImplementedException();
    }

    public void ActivateIntroScene()
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator WaitForIntroSceneLoadedAndUpdated()
    {
        throw new System.NotImplementedException();
    }
}
