/*
 * Walks the player through an eight-step aptitude test built on the Reader. Each bookmark added is
 * recorded as a document ID in arrival order, and opening step N shows the document at list index
 * N-1 and fades in that step's panel. OpenMenu first starts CloseOpenendMenu for the outgoing
 * view, which disables the shared master buttons and fades out the previous panel, and then
 * records the new view. Fade-in callbacks, or a direct call when not animating, turn the buttons
 * back on. Moving from step 1 to step 2 with animation fills and fades in a profile panel for one
 * Person, and returning to step 1 fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using Orwell.Applications;
using Orwell.Saving;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AptitudeTestScreenHandler : Reader
{
    public FadeInOutAnimator AptitudeTest_Step1;
    public FadeInOutAnimator AptitudeTest_Step2;
    public FadeInOutAnimator AptitudeTest_Step3;
    public FadeInOutAnimator AptitudeTest_Step4;
    public FadeInOutAnimator AptitudeTest_Step5;
    public FadeInOutAnimator AptitudeTest_Step6;
    public FadeInOutAnimator AptitudeTest_Step7;
    public FadeInOutAnimator AptitudeTest_Step8;
    public FadeInOutAnimator Profile;

    private Button[] mCreateProfileMasterButtons;

    /// <summary>
    /// Fade duration passed to every FadeAllAtOnce call here, for panels both opening and closing.
    /// </summary>
    public static readonly float DEFAULT_TRANSITION_TIME = 0.3f;

    /// <summary>
    /// Zero-based index into _documentSteps of the step last opened. It stays 0 before any OpenMenu
    /// call, so IsProfilerVisible reports false until a step past the first has been opened.
    /// </summary>
    private int _currentStep;

    private AptitudeTestView mCurrentlyOpenView;
    private AptitudeTestView mPreviouslyOpenView;
    public class MainMenuViewChangedEvent : UnityEvent<AptitudeTestView> { };
    public MainMenuViewChangedEvent OnMainMenuViewChanged = new MainMenuViewChangedEvent();
    public UnityEvent OnMainMenuFirstStartEnded = new UnityEvent();

    /// <summary>
    /// Document IDs in the order AddBookmark received them; index i is the document shown for step
    /// i+1, so eight entries are needed before Step8 can open, and a repeated ID is stored again as
    /// a separate step.
    /// </summary>
    private List<string> _documentSteps = new List<string>();

    /// <summary>
    /// Set only by the first handler to run Awake; later instances leave it unchanged.
    /// </summary>
    public static AptitudeTestScreenHandler Instance { get; private set; }

    public AptitudeTestView CurrentlyOpenView
    {
        get { return mCurrentlyOpenView; }
        // Every assignment, even of the same view, shifts the old value into mPreviouslyOpenView
        // and raises OnMainMenuViewChanged with the new one.
        private set
        {
            mPreviouslyOpenView = mCurrentlyOpenView;
            mCurrentlyOpenView = value;
            OnMainMenuViewChanged.Invoke(mCurrentlyOpenView);
        }
    }

    /// <summary>
    /// Runs the Reader base setup before claiming the static Instance slot.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        if(Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Fills data on the Cosmos person keyed "CHAR_TASK" with the email, recruiter name, a fixed
    /// occupation and the OS version, then refreshes the profile app only if that person was
    /// already viewed there.
    /// </summary>
    private void InitializeProfile()
    {
        Person person = Cosmos.GetInstance().GetPerson("CHAR_TASK");

        SetEmailLabel(person);
        SetRecruiterLabel(person);
        SetOccupationLabel(person);
        SetOperatingSystemLabel(person);
        
        if (person.WasViewedInProfiler)
            ApplicationManager.Profile.UpdateProfile(person);

    }

    private void SetEmailLabel(Person person)
    {
        string email = ProfileManager.Instance.GetProfileEMailText();

        if (string.IsNullOrEmpty(email))
            email = "N/A";

        // The email text is stored under the DateOfBirth data key; a null or empty email becomes
        // "N/A" first.
        person.AddData(Person.BaseData.DateOfBirth, email);
    }

    private void SetRecruiterLabel(Person person)
    {
        string recruiterName = RecruiterSelectionWindow.Instance.GetSelectedRecruiterName();

        if (string.IsNullOrEmpty(recruiterName))
            recruiterName = "N/A";

        // The recruiter name goes under the Residence key, with "N/A" standing in for a null or
        // empty name.
        person.AddData(Person.BaseData.Residence, recruiterName);
    }

    private void SetOccupationLabel(Person person)
    {
        person.AddData(Person.BaseData.Occupation, "Agent");
    }

    private void SetOperatingSystemLabel(Person person)
    {
        // The Relationship key receives the OS version string reported by System.Environment.
        person.AddData(Person.BaseData.Relationship, System.Environment.OSVersion.ToString());
    }

    /// <summary>
    /// Records only the document ID and ignores the sound and notification flags, so each call
    /// simply appends one step.
    /// </summary>
    public override void AddBookmark(ReaderBookmarkData b, bool playSound, bool displayNotification)
    {
        _documentSteps.Add(b._documentID);
    }

    /// <summary>
    /// True while a document exists beyond the current index. With 8 IDs, index 6 gives 6 &lt; 7,
    /// which is true, while index 7 gives false.
    /// </summary>
    public bool CanOpenNextScreen()
    {
        return _currentStep < _documentSteps.Count-1;
    }

    /// <summary>
    /// Callers in OpenMenu and CloseOpenendMenu read this before OpenMenu overwrites _currentStep,
    /// so it describes the step being left.
    /// </summary>
    private bool IsProfilerVisible()
    {
        return _currentStep > 0;
    }

    public void OpenMenu(AptitudeTestView view, bool animate = false, bool animateClosing = false)
    {
        // StartCoroutine runs CloseOpenendMenu synchronously up to its first yield, so its switch
        // on CurrentlyOpenView still sees the outgoing view; setting the new view first would fade
        // out the panel being opened. The close coroutine is not awaited, so fade-out and fade-in
        // overlap.
        StartCoroutine(CloseOpenendMenu(view, animateClosing));
        CurrentlyOpenView = view;

        switch (view)
        {
            case AptitudeTestView.AptitudeTest_Step1:
                // The fade-in callback re-enables the master buttons that CloseOpenendMenu has
                // just disabled.
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step1.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
					}, 0, -1));
                }
                _currentStep = 0;
                // Indexing requires that enough document IDs were bookmarked; each case needs its
                // step index to exist in _documentSteps.
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step2:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step2.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));

                    // Evaluated before _currentStep becomes 1, so the profile is filled and shown
                    // only when coming from step 1 or before any step was opened. Without animate
                    // it is neither filled nor shown.
                    if (!IsProfilerVisible())
                    {
                        InitializeProfile();
                        StartCoroutine(Profile.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                        {
                            MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                        }, 0, -1));
                    }
                }
                _currentStep = 1;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step3:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step3.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                _currentStep = 2;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step4:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step4.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                _currentStep = 3;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step5:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step5.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                _currentStep = 4;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step6:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step6.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                _currentStep = 5;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step7:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step7.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                _currentStep = 6;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
            case AptitudeTestView.AptitudeTest_Step8:
                if (animate)
                {
                    StartCoroutine(AptitudeTest_Step8.FadeAllAtOnce(true, DEFAULT_TRANSITION_TIME, .5f, () =>
                    {
                        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
                    }, 0, -1));
                }
                // The last step needs all eight document IDs to be present.
                _currentStep = 7;
                OpenDocument(_documentSteps[_currentStep],true);
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(true);
                break;
        }

        // Without a fade-in no callback turns the master buttons back on, so it is done here.
        if (!animate)
            MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
    }


    /// <summary>
    /// Passes the current view as the target, so the profile fade-out in CloseOpenendMenu runs only
    /// if the current view is Step1 while _currentStep is above 0.
    /// </summary>
    public void CloseCurrentMenu(bool animate)
    {
        StartCoroutine(CloseOpenendMenu(CurrentlyOpenView, animate));
    }

    private IEnumerator CloseOpenendMenu(AptitudeTestView newView, bool animate)
    {
        // The master buttons stay off until a fade callback, or OpenMenu's non-animated path,
        // turns them back on.
        MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(false);


        // Going back to step 1 from a later step fades the profile out, and its callback also
        // re-enables the master buttons.
        if (newView == AptitudeTestView.AptitudeTest_Step1 && IsProfilerVisible())
        {
            StartCoroutine(Profile.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME, .5f, () =>
            {
                MainMenuScreenHandler.Instance.ActivateAllCreateProfileMasterButtons(true);
            }, 0, -1));
        }

        switch (CurrentlyOpenView)
        {
            case AptitudeTestView.AptitudeTest_Step1:
                if (animate)
                {
                    // Yielding waits for the fade-out to finish before the coroutine ends. Without
                    // animate no fade runs, so only Step8's panel is hidden by this switch.
                    yield return StartCoroutine(AptitudeTest_Step1.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step2:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step2.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step3:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step3.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step4:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step4.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step5:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step5.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step6:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step6.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step7:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step7.FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                break;
            case AptitudeTestView.AptitudeTest_Step8:
                if (animate)
                {
                    yield return StartCoroutine(AptitudeTest_Step8.GetComponent<FadeInOutAnimator>().FadeAllAtOnce(false, DEFAULT_TRANSITION_TIME));
                }
                // Step8's panel is deactivated whether or not it faded out first.
                AptitudeTest_Step8.gameObject.SetActive(false);
                break;
            // When no view is open, the shared parent of the step panels is switched off.
            case AptitudeTestView.None:
                //This is the parent of pretty much all MainMenus, so it is 
                //always active when any mainmenu is open.
                MainMenuScreenHandler.Instance.CreateProfile_Master.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// None is the value before any step opens. The other members map one-to-one onto the eight
    /// panel fields and, in order, onto document indices 0 to 7.
    /// </summary>
    public enum AptitudeTestView
    {
        None,
        AptitudeTest_Step1,
        AptitudeTest_Step2,
        AptitudeTest_Step3,
        AptitudeTest_Step4,
        AptitudeTest_Step5,
        AptitudeTest_Step6,
        AptitudeTest_Step7,
        AptitudeTest_Step8
    }
}
