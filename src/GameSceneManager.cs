using UnityEngine.SceneManagement;

/// <summary>
/// Names the game's scenes: each scene is named as its enum value.
/// </summary>
public static class GameSceneManager
{
    public enum GameScenes
    {
        MainMenuLoader,
        MainMenu,
        AptitueTest,
        Intro,
        Game
    }

    public static string GetSceneName(GameScenes scene)
    {
        return scene.ToString();
    }

    public static void UnloadScene(GameScenes scene)
    {
        SceneManager.UnloadSceneAsync(GetSceneName(scene));
    }
}
