using UnityEngine;

/// <summary>
/// Oversees the running game (it lives in the game scene): pausing it, moving on to the next day and
/// going back to the main menu.
/// </summary>
public class Demiurge : MonoBehaviour
{
    private static Demiurge sInstance;

    public static Demiurge GetInstance()
    {
        return sInstance;
    }

    private void Awake()
    {
        sInstance = this;
    }

    private void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    /// <summary>
    /// True when the game was started through the main menu, whose scene loader stays loaded.
    /// </summary>
    public bool HasMainMenuScene()
    {
        return MainMenuSceneLoader.Instance != null;
    }

    /// <summary>
    /// Loads the main menu scene anew, makes it active and unloads the game scene.
    /// </summary>
    public void EnterMainMenu()
    {
        PauseGame(false);
        MainMenuSceneLoader loader = MainMenuSceneLoader.Instance;
        MainMenuSceneLoader.LoadMainMenuScene();
        loader.ActivateMainMenuScene();
        loader.StartCoroutine(loader.WaitForMainMenuSceneLoadedAndUpdated());
    }

    public void ContinueWithNextFlow()
    {
        FlowFSMController.GetInstance().ContinueWithNextFlow();
    }

    public void PauseGame(bool pause)
    {
        Time.timeScale = pause ? 0f : 1f;
        AudioListener.pause = pause;
    }
}
