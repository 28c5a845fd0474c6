/*
 * Keeps one current main menu view. OpenMenu records the new view, disables every button under
 * CreateProfile_Master, starts a close coroutine for the previous view's animator and an open
 * coroutine for the new one, and fires OnMainMenuViewChanged at once, before either transition
 * ends. The buttons become clickable again when the open coroutine finishes. The first handler to
 * wake becomes Instance, which is cleared on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Switches the main menu between its views: the open one fades out (or hides) and the new one fades
/// in (or shows), while the buttons below CreateProfile_Master ignore clicks.
/// </summary>
public class MainMenuScreenHandler : MonoBehaviour
{
    /// <summary>
    /// Every value except None maps to one animator field in GetViewAnimator; None also deactivates
    /// CreateProfile_Master.
    /// </summary>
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

    public FadeInOutAnimator ProfileView;
    public FadeInOutAnimator CreateProfile_Step1;
    public FadeInOutAnimator CreateProfile_Step2;
    public FadeInOutAnimator CreateProfile_Step3;
    public FadeInOutAnimator CreateProfile_Complete_Loading;
    public FadeInOutAnimator Settings;

    /// <summary>
    /// The parent of the menu views; active while any view is open.
    /// </summary>
    public GameObject CreateProfile_Master;
    public GameObject CreateProfile_Complete;

    public MainMenuViewChangedEvent OnMainMenuViewChanged = new MainMenuViewChangedEvent();

    public MainMenuView CurrentlyOpenView { get; private set; }

    private Button[] mCreateProfileMasterButtons;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Collected once, inactive ones included, so buttons added under the master later are not
        // switched.
        mCreateProfileMasterButtons = CreateProfile_Master.GetComponentsInChildren<Button>(true);
    }

    private void Start()
    {
        // The scene opens on the profile view; its listeners learn so once all have woken.
        OpenMenu(MainMenuView.ProfileView);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OpenMenu(MainMenuView view, bool animate = false, bool animateClosing = false)
    {
        // Read before it is overwritten, since closing needs the old view's animator.
        MainMenuView previousView = CurrentlyOpenView;
        CurrentlyOpenView = view;
        ActivateAllCreateProfileMasterButtons(false);
        CreateProfile_Master.SetActive(view != MainMenuView.None);

        FadeInOutAnimator previous = GetViewAnimator(previousView);
        FadeInOutAnimator next = GetViewAnimator(view);
        // Reopening the view that is already open does not close it.
        if (previous != null && previous != next)
        {
            StartCoroutine(CloseView(previous, animateClosing));
        }
        if (next != null)
        {
            next.gameObject.SetActive(true);
        }
        // With an animated close, the open waits DEFAULT_TRANSITION_TIME (0.3 s), so the fade in
        // starts after the fade out. It runs even when next is null, so the buttons are still
        // re-enabled.
        StartCoroutine(OpenView(next, animate, animateClosing ? DEFAULT_TRANSITION_TIME : 0f));

        OnMainMenuViewChanged.Invoke(view);
    }

    private IEnumerator CloseView(FadeInOutAnimator view, bool animate)
    {
        if (animate)
        {
            yield return StartCoroutine(view.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
        }
        // A view opened again meanwhile stays.
        if (view != GetViewAnimator(CurrentlyOpenView))
        {
            view.gameObject.SetActive(false);
        }
    }

    private IEnumerator OpenView(FadeInOutAnimator view, bool animate, float delay)
    {
        if (view != null)
        {
            // The delay goes to FadeAllAtOnce along with the fade time, which is zero when not
            // animating.
            yield return StartCoroutine(view.FadeAllAtOnce(true, animate ? DEFAULT_TRANSITION_TIME : 0f, delay));
        }
        else if (delay > 0f)
        {
            // With no view to fade, only the wait keeps the buttons disabled for the length of the
            // close.
            yield return new WaitForSeconds(delay);
        }
        // Any open coroutine that finishes re-enables all the buttons, including one started by an
        // earlier OpenMenu call.
        ActivateAllCreateProfileMasterButtons(true);
    }

    private FadeInOutAnimator GetViewAnimator(MainMenuView view)
    {
        switch (view)
        {
            case MainMenuView.ProfileView:
                return ProfileView;
            case MainMenuView.CreateProfile_Step1:
                return CreateProfile_Step1;
            case MainMenuView.CreateProfile_Step2:
                return CreateProfile_Step2;
            case MainMenuView.CreateProfile_Step3:
                return CreateProfile_Step3;
            case MainMenuView.CreateProfile_Complete_Loading:
                return CreateProfile_Complete_Loading;
            case MainMenuView.Settings:
                return Settings;
            // None has no animator, so both coroutines skip it.
            default:
                return null;
        }
    }

    public void ActivateAllCreateProfileMasterButtons(bool active)
    {
        for (int i = 0; i < mCreateProfileMasterButtons.Length; i++)
        {
            mCreateProfileMasterButtons[i].interactable = active;
        }
    }
}
