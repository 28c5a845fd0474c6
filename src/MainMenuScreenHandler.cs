using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Switches the main menu between its views, fading the open one out and the new one in.
/// </summary>
public class MainMenuScreenHandler : MonoBehaviour
{
    public enum MainMenuView
    {
        None,
        ProfileView,
        CreateProfile_Step1,
        CreateProfile_Step2,
        CreateProfile_Step3,
        CreateProfile_Complete_Loading,
        Settings
    }

    public class MainMenuViewChangedEvent : UnityEvent<MainMenuView> { };

    public static readonly float DEFAULT_TRANSITION_TIME = 0.3f;

    public static MainMenuScreenHandler Instance { get; private set; }

    public GameObject CreateProfile_Master;
    public GameObject CreateProfile_Complete;

    public MainMenuViewChangedEvent OnMainMenuViewChanged = new MainMenuViewChangedEvent();

    public void OpenMenu(MainMenuView view, bool animate = false, bool animateClosing = false)
    {
        throw new System.NotImplementedException();
    }

    public void ActivateAllCreateProfileMasterButtons(bool active)
    {
        throw new System.NotImplementedException();
    }
}
