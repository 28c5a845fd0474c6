/*
 * Keeps one persistent loader that loads the main menu scene additively in the background with
 * activation held back. It lets the scene activate after a short delay, then makes it the active
 * scene and unloads the scene it replaces. The async operation is static and shared, so
 * LoadMainMenuScene can start the load before any instance exists.
 * WaitForMainMenuSceneLoadedAndUpdated finishes only after activation has been allowed through
 * ActivateMainMenuScene.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuSceneLoader : MonoBehaviour {
    public static MainMenuSceneLoader Instance { get; private set; }

    public static AsyncOperation LoadingMainMenuSceneOperation { get; private set; }

    void Awake() {
        if (Instance == null) {
            Instance = this;

            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }

        // Runs whether this instance is kept or destroyed, and clears any operation stored
        // earlier.
        LoadingMainMenuSceneOperation = null;
    }

    public void ActivateMainMenuScene()
    {
        if (LoadingMainMenuSceneOperation == null)
        {
            LoadMainMenuScene();
        }
        // Activation is allowed 0.3 seconds later; until then Unity holds the load short of done,
        // so isDone stays false.
        StartCoroutine(ActivateSceneAfterDelay());
    }

    public static void LoadMainMenuScene() {
        Debug.Log("Began loading main menu scene! Any lag you are experiencing occurs only in editor mode!");
        LoadingMainMenuSceneOperation = SceneManager.LoadSceneAsync(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenu), LoadSceneMode.Additive);
        // With activation off, the scene loads but does not become part of the running game until
        // allowSceneActivation is set to true.
        LoadingMainMenuSceneOperation.allowSceneActivation = false;
    }

    private IEnumerator ActivateSceneAfterDelay()
    {
        yield return new WaitForSeconds(0.3f);
        LoadingMainMenuSceneOperation.allowSceneActivation = true;
    }

    public IEnumerator WaitForMainMenuSceneLoadedAndUpdated() {
        while (!LoadingMainMenuSceneOperation.isDone) {
            yield return null;
        }

        // Read before SetActiveScene, so the scene unloaded is the one that was active before the
        // switch: either the loader scene or the game scene.
        string previousSceneName = SceneManager.GetActiveScene().name;

        Scene sceneToActivate = SceneManager.GetSceneByName(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenu));
        SceneManager.SetActiveScene(sceneToActivate);

        if (previousSceneName == GameSceneManager.GetSceneName(GameSceneManager.GameScenes.MainMenuLoader)) {
            GameSceneManager.UnloadScene(GameSceneManager.GameScenes.MainMenuLoader);
        } else if (previousSceneName == GameSceneManager.GetSceneName(GameSceneManager.GameScenes.Game)) {
            GameSceneManager.UnloadScene(GameSceneManager.GameScenes.Game);
        } else {
            Debug.LogError("no scene found to unload.");
        }
    }
}
