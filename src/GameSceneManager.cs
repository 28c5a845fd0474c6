using UnityEngine.SceneManagement;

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
        throw new System.NotImplementedException();
    }

    public static void UnloadScene(GameScenes scene)
    {
        throw new System.NotImplementedException();
    }
}
