using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The yes/no dialogue of the menus; yes carries out what the mode asks.
/// </summary>
public class MenuPopUp : MonoBehaviour
{
    public enum PopUpMode
    {
        DeleteProfile,
        RewindProfile,
        QuitToMainMenu,
        QuitGame,
        EndDay
    }

    public class PopUpStrings
    {
        public string TitleText;
        public string DialogueRow1Text;
        public string DialogueRow2Text;
        public string NoButtonText;
        public string YesButtonText;
    }

    public static MenuPopUp Instance { get; private set; }

    public bool IsPopUpActive { get; private set; }
    public bool AnimationRunning { get; private set; }

    public void ShowPopUp(PopUpMode mode, PopUpStrings strings, Sprite image, UnityAction onClosed)
    {
        throw new System.NotImplementedException();
    }
}
