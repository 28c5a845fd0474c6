/*
 * One yes/no dialogue at a time. ShowPopUp stores the mode and callback, fills the labels and
 * fades the window in. Either button closes the dialogue first; Yes then runs the mode's action,
 * and both run the stored callback once and clear it. IsPopUpActive changes at once, while
 * AnimationRunning covers only the fade. Only one fade runs at a time, each starting from the
 * window's current alpha and using unscaled time.
 */
using System.Collections;
using Orwell.Applications;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The yes/no dialogue of the menus. Yes carries out what the mode asks; either answer closes the
/// dialogue and then calls the callback given with it.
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

    private const float FADE_TIME = 0.3f;

    public static MenuPopUp Instance { get; private set; }

    /// <summary>
    /// The dialogue itself, a child of this object; hidden while closed.
    /// </summary>
    public CanvasGroup Window;
    public TextMeshProUGUI TitleLabel;
    public TextMeshProUGUI DialogueRow1Label;
    public TextMeshProUGUI DialogueRow2Label;
    public Image PopUpImage;
    public Button YesButton;
    public Button NoButton;

    private PopUpMode mMode;
    private UnityAction mOnClosed;
    private Coroutine mFadeCoroutine;

    public bool IsPopUpActive { get; private set; }
    public bool AnimationRunning { get; private set; }

    private void Awake()
    {
        // The most recently woken pop-up replaces any earlier Instance.
        Instance = this;
        YesButton.onClick.AddListener(OnYes);
        NoButton.onClick.AddListener(OnNo);
        // Hidden at start; the alpha is set by the first fade, not here.
        Window.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowPopUp(PopUpMode mode, PopUpStrings strings, Sprite image, UnityAction onClosed)
    {
        mMode = mode;
        // An earlier callback still pending is replaced without being called.
        mOnClosed = onClosed;
        IsPopUpActive = true;
        Window.gameObject.SetActive(true);

        TitleLabel.text = strings.TitleText;
        DialogueRow1Label.text = strings.DialogueRow1Text;
        // A null second row shows as empty.
        DialogueRow2Label.text = strings.DialogueRow2Text ?? string.Empty;
        YesButton.GetComponentInChildren<TextMeshProUGUI>().text = strings.YesButtonText;
        NoButton.GetComponentInChildren<TextMeshProUGUI>().text = strings.NoButtonText;
        // The image object shows only when a sprite is given.
        PopUpImage.gameObject.SetActive(image != null);
        PopUpImage.sprite = image;
        StartFade(true);
    }

    private void OnYes()
    {
        // Closing comes first, so IsPopUpActive is already false while the mode's action runs.
        Close();
        switch (mMode)
        {
            case PopUpMode.DeleteProfile:
                ProfileManager.Instance.LaunchSetProfileDeletion();
                break;
            case PopUpMode.RewindProfile:
                ProfileManager.Instance.LaunchRewindAndLoadProfile();
                break;
            case PopUpMode.QuitToMainMenu:
                Demiurge.GetInstance().EnterMainMenu();
                break;
            case PopUpMode.QuitGame:
                Application.Quit();
                break;
            case PopUpMode.EndDay:
                ApplicationManager.LogoutTool.OpenDebriefingWindow();
                break;
        }
        InvokeOnClosed();
    }

    private void OnNo()
    {
        Close();
        InvokeOnClosed();
    }

    private void InvokeOnClosed()
    {
        // Cleared before the call, so a callback that opens a new pop-up keeps that pop-up's
        // callback, and a second click cannot call the same one twice.
        UnityAction onClosed = mOnClosed;
        mOnClosed = null;
        if (onClosed != null)
        {
            onClosed();
        }
    }

    private void Close()
    {
        IsPopUpActive = false;
        StartFade(false);
    }

    private void StartFade(bool fadeIn)
    {
        if (mFadeCoroutine != null)
        {
            // The stopped fade leaves alpha part way; the new fade lerps on from there.
            StopCoroutine(mFadeCoroutine);
        }
        mFadeCoroutine = StartCoroutine(Fade(fadeIn));
    }

    private IEnumerator Fade(bool fadeIn)
    {
        AnimationRunning = true;
        // The buttons ignore clicks while fading, so Yes or No works only after a fade in
        // completes.
        Window.interactable = false;
        float start = Window.alpha;
        float target = fadeIn ? 1f : 0f;
        // Unscaled, so the dialogue also fades while the in-game menu pauses the game.
        for (float t = 0f; t < FADE_TIME; t += Time.unscaledDeltaTime)
        {
            // Example: closing from alpha 1 at t = 0.15 gives 0.5.
            Window.alpha = Mathf.Lerp(start, target, t / FADE_TIME);
            yield return null;
        }
        Window.alpha = target;
        Window.interactable = fadeIn;
        if (!fadeIn)
        {
            // Only a fade out hides the window again, so a fade in that replaces it keeps the
            // window shown.
            Window.gameObject.SetActive(false);
        }
        AnimationRunning = false;
    }
}
