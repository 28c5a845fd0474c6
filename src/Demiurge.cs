using UnityEngine;

/// <summary>
/// Oversees the running game: pausing it, moving on to the next day and going back to the main
/// menu.
/// </summary>
public class Demiurge : MonoBehaviour
{
    public static Demiurge GetInstance()
    {
        throw new System.NotImplementedException();
    }

    public bool HasMainMenuScene()
    {
        throw new System.NotImplementedException();
    }

    public void EnterMainMenu()
    {
        throw new System.NotImplementedException();
    }

    public void ContinueWithNextFlow()
    {
        throw new System.NotImplementedException();
    }

    public void PauseGame(bool pause)
    {
        throw new System.NotImplementedException();
    }
}
