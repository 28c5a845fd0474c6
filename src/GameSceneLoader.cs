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

    private void Awake()
    {
        Instance = this;
        LoadingIntroSceneOperation = LoadInBackground(GameSceneManager.GameScenes.Intro);
        LoadingGameSceneOperation = LoadInBackground(GameSceneManager.GameScenes.Game);
    }

    private static AsyncOperation LoadInBackground(GameSceneManager.GameScenes scene)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(GameSceneManager.GetSceneName(scene), LoadSceneMode.Additive);
        operation.allowSceneActivation = false;
        return operation;
    }

    public void ActivateGameScene()
    {
        LoadingGameSceneOperation.allowSceneActivation = true;
    }

    public void ActivateIntroScene()
    {
        LoadingIntroSceneOperation.allowSceneActivation = true;
    }

    /// <summary>
    /// Makes the intro the active scene once it is loaded, which starts its IntroPlayer, and
    /// unloads the main menu.
    /// </summary>
    public IEnumerator WaitForIntroSceneLoadedAndUpdated()
    {
        while (!LoadingIntroSceneOperation.isDone)
        {
            yield return null;
        }

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.Intro)));
        GameSceneManager.UnloadScene(GameSceneManager.GameScenes.MainMenu);
    }
}
