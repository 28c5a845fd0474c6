/*
 * Registers a loader scene that builds the scene loader and the loading trigger, and a main menu
 * scene. It then checks that loading the loader ends with the main menu active, the loader
 * unloaded, one scene left, the loader instance kept and no errors logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuBootTests : EngineTest
{
    [Fact]
    public void LoaderSceneBootsIntoTheMainMenuAndIsUnloaded()
    {
        GameObject menu = null;
        SceneManager.RegisterScene("MainMenuLoader", () =>
        {
            new GameObject("MainMenuSceneLoader").AddComponent<MainMenuSceneLoader>();
            new GameObject("LoadMainMenu").AddComponent<LoadMainMenu>();
        });
        SceneManager.RegisterScene("MainMenu", () => menu = new GameObject("ProfileScreen"));

        SceneManager.LoadScene("MainMenuLoader");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 5f));

        // At least 0.3 seconds of game time must pass before the main menu becomes active.
        Assert.True(Time.time >= 0.3f);
        Assert.True(menu != null && menu.activeInHierarchy);
        Assert.True(MainMenuSceneLoader.LoadingMainMenuSceneOperation.isDone);
        Assert.False(SceneManager.GetSceneByName("MainMenuLoader").IsValid());
        Assert.Equal(1, SceneManager.sceneCount);
        Assert.True(MainMenuSceneLoader.Instance != null);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Error || m.type == LogType.Exception);
    }
}
