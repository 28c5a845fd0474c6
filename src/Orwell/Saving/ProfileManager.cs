/*
 * Runs the main-menu profile screen: it fills four profile slots from save games, runs a
 * three-step profile-creation wizard, and deletes, rewinds or loads a profile into the game scene.
 * Save games come from the Steam cloud first and from local files if the cloud returns none. The
 * wizard's state lives in NewlyCreatedProfile and mNewProfileSlot, which LaunchProfileCreation
 * sets and cancelling or saving clears. Between step 2 and step 3 an aptitude test scene is loaded
 * additively. Each step rewires the shared Previous and Next buttons. Deletion and rewinding need
 * SetProfileForDeletion or SetProfileForRewinding to be called before their Launch method.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Orwell.Saving
{
    public class ProfileManager : MonoBehaviour
    {
        /// <summary>
        /// Fades in the under-16 toggle group when ShowUnder16Toggle reveals it.
        /// </summary>
        public FadeInOutAnimator Under16FadeAnimator;

        /// <summary>
        /// Turned off during the scripted exhibition walkthrough so that player input cannot
        /// interfere with the automated clicks.
        /// </summary>
        public GameObject _eventSystemGO;

        /// <summary>
        /// Set to true when the save-game list is empty and set to false once a new profile is
        /// saved; it chooses which of the two label groups is shown.
        /// </summary>
        public bool NoProfileFirstStart;

        /// <summary>
        /// Set in Awake by the first instance only; a later instance does not replace it.
        /// </summary>
        public static ProfileManager Instance;

        public TextMeshProUGUI SlotsOccupiedLabel;
        public Image MissingPortraitImage;
        public TMP_InputField ProfileNameInputField;
        public TMP_InputField ProfileEMailInputField;
        public TextMeshProUGUI ProfileNamePlaceholderLabel;
        public TextMeshProUGUI ProfileNameInputLabel;
        public TextMeshProUGUI ProfileEMailInputLabel;
        public TextMeshProUGUI ProfileCreationErrorMsgLabel;
        /// <summary>
        /// The code reads indices 0 to 3 directly, so all four entries must be assigned.
        /// </summary>
        public UIProfileSlot[] ProfileSlots = new UIProfileSlot[4];
        public TextMeshProUGUI ProfileLoadingStatusLabel;
        public UIProfilePortraitSelection PortraitSelector;
        public TextMeshProUGUI Step2ApplicantsLabel;
        public GameObject NoProfilesFirstStartLabelsParent;
        public GameObject ProfilesExistLabelsParent;
        public Toggle IsUnder16YearsToggle;
        public TextMeshProUGUI IsUnder16YearsLabel;
        public TextMeshProUGUI IsUnder16YearsNoteLabel;
        public Toggle TermsOfConditionToggle;
        public TextMeshProUGUI TOCLabel;
        public TextMeshProUGUI Step2TitleLabel;
        public Button CancelProfileCreationButton;
        public Button PreviousStepButton;
        public Button NextStepButton;
        public LoadingScreenAnimation ProfileLoadingAnimation;
        public Image SavegameLoadingBar;

        /// <summary>
        /// Both default colours are replaced with the labels' real colours in GetSaveGamesDelayed.
        /// The red error flashes fade back to them.
        /// </summary>
        private Color mNormalPlaceholderColor = Color.black;
        private Color mNormalTOCLabelColor = Color.black;
        /// <summary>
        /// The slot waiting to be deleted, set by SetProfileForDeletion and read by
        /// DeleteSetProfile.
        /// </summary>
        private UIProfileSlot mProfileToDelete;
        /// <summary>
        /// The slot waiting to be rewound, set by SetProfileForRewinding and read by
        /// RewindAndLoadProfile.
        /// </summary>
        private UIProfileSlot mProfileToRewind;
        /// <summary>
        /// The slot the wizard fills, set by LaunchProfileCreation and cleared when creation is
        /// cancelled or saved.
        /// </summary>
        private UIProfileSlot mNewProfileSlot;

        /// <summary>
        /// Handles to running fade coroutines, kept so that a new flash can stop the previous one.
        /// The two fade routines set their handle back to null when they finish.
        /// </summary>
        private Coroutine mMissingPortraitAnimationCoroutine;
        /// <summary>
        /// One handle is shared by the red flashes on the name placeholder, the e-mail label and
        /// the terms label, so at most one of them runs at a time.
        /// </summary>
        private Coroutine mMissingStringAnimationCoroutine;
        private Coroutine m16YearsAnimationCoroutine;

        private Color mNormalUnder16YearsLabelColor;

        /// <summary>
        /// Light grey: 178/255 is about 0.698 for each channel. Used for the e-mail field when it
        /// is disabled.
        /// </summary>
        private static readonly Color DISABLED_LABEL_COLOR = new Color(178 / 255f, 178 / 255f, 178 / 255f);

        /// <summary>
        /// A fresh SaveGame from LaunchProfileCreation, filled in as the wizard validates each
        /// step. It is null after cancelling or saving.
        /// </summary>
        public SaveGame NewlyCreatedProfile { get; private set; }

        /// <summary>
        /// Records whether the under-16 toggle group is currently shown, so ShowUnder16Toggle can
        /// ignore calls that would change nothing.
        /// </summary>
        private bool mIsUnder16ToggleActive = false;
        /// <summary>
        /// Set while a profile is loading into the game scene, so that a second login request is
        /// ignored until loading ends.
        /// </summary>
        private bool _isLoadingProfile;


        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Although this is a coroutine, all of its work runs on the first step before yield break.
        /// Cloud saves are used if there are any; otherwise local saves with paths are used.
        /// </summary>
        private IEnumerator GetSaveGamesDelayed()
        {
            var steamSaveGames = SteamCloudReadWrite.GetAllProfileSaveGames();

            if (steamSaveGames == null || steamSaveGames.Count == 0)
            {
                steamSaveGames = SaveGameManager.Instance.GetAllSaveGamesWithPath();
            }

            if (steamSaveGames != null)
            {
                // With n saves, the first n slots are filled, the next slot is given null so it
                // shows as an empty "create" slot, and the rest are hidden. Example: with 2 saves,
                // slots 0 and 1 are filled, slot 2 is empty and slot 3 is hidden.
                switch (steamSaveGames.Count)
                {
                    case 0:
                        // put in first slot
                        ProfileSlots[0].SetSaveGame(null);
                        // set rest inactive
                        ProfileSlots[1].gameObject.SetActive(false);
                        ProfileSlots[2].gameObject.SetActive(false);
                        ProfileSlots[3].gameObject.SetActive(false);

                        NoProfileFirstStart = true;
                        break;
                    case 1:
                        ProfileSlots[0].SetSaveGame(steamSaveGames[0]);
                        ProfileSlots[1].SetSaveGame(null);
                        ProfileSlots[2].gameObject.SetActive(false);
                        ProfileSlots[3].gameObject.SetActive(false);
                        break;
                    case 2:
                        ProfileSlots[0].SetSaveGame(steamSaveGames[0]);
                        ProfileSlots[1].SetSaveGame(steamSaveGames[1]);
                        ProfileSlots[2].SetSaveGame(null);
                        ProfileSlots[3].gameObject.SetActive(false);
                        break;
                    case 3:
                        ProfileSlots[0].SetSaveGame(steamSaveGames[0]);
                        ProfileSlots[1].SetSaveGame(steamSaveGames[1]);
                        ProfileSlots[2].SetSaveGame(steamSaveGames[2]);
                        ProfileSlots[3].SetSaveGame(null);
                        break;
                    // With four or more saves, only the first four are shown and no empty slot
                    // remains.
                    default:
                        ProfileSlots[0].SetSaveGame(steamSaveGames[0]);
                        ProfileSlots[1].SetSaveGame(steamSaveGames[1]);
                        ProfileSlots[2].SetSaveGame(steamSaveGames[2]);
                        ProfileSlots[3].SetSaveGame(steamSaveGames[3]);
                        break;
                }
            }
            else
            {
                // A null list is laid out like the empty case, but NoProfileFirstStart is not
                // changed here.
                ProfileSlots[0].SetSaveGame(null);
                ProfileSlots[1].gameObject.SetActive(false);
                ProfileSlots[2].gameObject.SetActive(false);
                ProfileSlots[3].gameObject.SetActive(false);
            }


            if (NoProfileFirstStart)
            {
                NoProfilesFirstStartLabelsParent.gameObject.SetActive(true);
                ProfilesExistLabelsParent.gameObject.SetActive(false);
            }
            else
            {
                NoProfilesFirstStartLabelsParent.gameObject.SetActive(false);
                ProfilesExistLabelsParent.gameObject.SetActive(true);
            }

            // The designer colours are read here, before any error flash can tint the labels, so
            // that the fades have the right colour to return to.
            mNormalPlaceholderColor = ProfileNamePlaceholderLabel.color;
            mNormalTOCLabelColor = TOCLabel.color;
            mNormalUnder16YearsLabelColor = IsUnder16YearsLabel.color;
            EnableSlotsOccupiedLabel();

            // In exhibition mode a scripted coroutine plays the whole creation wizard by itself.
            if(GameConfiguration.IsExhibitionMode())
            {
                StartCoroutine(AutoProfileCreation());
            }
            yield break;
        }

        /// <summary>
        /// Turning off LoadSaveGameOnStart stops the save manager from loading a game on its own
        /// while the menu is open.
        /// </summary>
        void Start()
        {
            SaveGameManager manager = SaveGameManager.Instance;
            manager.LoadSaveGameOnStart = false;

            StartCoroutine(GetSaveGamesDelayed());

            // The under-16 toggle enables or greys out the e-mail field. Typing a valid e-mail
            // reveals that toggle.
            IsUnder16YearsToggle.onValueChanged.AddListener(UpdateMailInputField);
            ProfileEMailInputField.onValueChanged.AddListener(EvaluateEmailInput);
            // Cancel has two listeners: the wizard reset runs first, then the aptitude test scene
            // is unloaded if it is loaded.
            CancelProfileCreationButton.onClick.AddListener(CancelProfileCreation);
            CancelProfileCreationButton.onClick.AddListener(CancelAptitudeTest);

        }

        /// <summary>
        /// A fixed timeline of simulated clicks. The waits add up to 5.5+3.5+2.5+0.8+2+4+4.8+1 =
        /// 24.1 s, plus 0.1 s for each character of the typed name.
        /// </summary>
        private IEnumerator AutoProfileCreation()
        {
            _eventSystemGO.SetActive(false);
            Cursor.visible = false;

            yield return new WaitForSeconds(5.5f);
            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
            LaunchProfileCreation(ProfileSlots[0]);

            yield return new WaitForSeconds(3.5f);
            PortraitSelector.TogglePortraitDrawer();

            yield return new WaitForSeconds(2.5f);
            PortraitSelector.TogglePortraitDrawer();
            // Picks portrait id 0, so step 1's portrait check would pass.
            SetCustomPortrait(UIProfilePortraitSelection.GetProfilePortraitById(0));
            yield return new WaitForSeconds(0.8f);

            yield return StartCoroutine(SetCustomNameAnimated(GameConfiguration.GetExhibitionModeProfileName()));
            yield return new WaitForSeconds(2.0f);
            // PlayerName is set here because the walkthrough opens step 2 directly and skips the
            // name validation in ProceedToProfileCreationStep2.
            NewlyCreatedProfile.PlayerName = MailChimpSubscriber.SplitNameAndCreateJson(ProfileNameInputField.text, false);
            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
            OpenProfileCreationStep2(true);

            yield return new WaitForSeconds(4.0f);
            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
            // Opens step 3 directly, which skips the aptitude test and the e-mail check.
            OpenProfileCreationStep3(true);

            yield return new WaitForSeconds(4.8f);
            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuAgreeToc);
            // FinishProfileCreation requires this toggle to be on, so it is set one second before
            // finishing.
            TermsOfConditionToggle.isOn = true;

            yield return new WaitForSeconds(1);

            FinishProfileCreation();
            Cursor.visible = true;
        }

        /// <summary>
        /// The "all slots occupied" label is shown only when every slot, hidden or not, has a save
        /// game.
        /// </summary>
        public void EnableSlotsOccupiedLabel()
        {
            if (EmptyProfileExists())
            {
                SlotsOccupiedLabel.gameObject.SetActive(false);
            }
            else
            {
                SlotsOccupiedLabel.gameObject.SetActive(true);
            }
        }

        public void LaunchRewindAndLoadProfile()
        {
            StartCoroutine(RewindAndLoadProfile());
        }

        /// <summary>
        /// SavingSaveGameName is set from the slot number first, so the rewound state is stored
        /// under that slot's name. The save game is passed by ref, which lets the manager replace
        /// the slot's instance before the slot loads it. The episode comes from
        /// ProfileOptionsWindow's current selection, which must not be null.
        /// </summary>
        IEnumerator RewindAndLoadProfile()
        {
            SaveGameManager.Instance.SavingSaveGameName = SaveGameManager.SAVEGAME_DEFAULT_NAME + mProfileToRewind.GetProfilSlotNumber();
            SaveGameManager.Instance.RewindSavegame(ProfileOptionsWindow.Instance.SelectedEpisode.EpisodeIndex,
                ref mProfileToRewind.AttachedSaveGame);
            mProfileToRewind.LoadAttachedSavegame();
            ResetProfileForRewinding();
            yield return null;
        }

        public void LaunchSetProfileDeletion()
        {
            StartCoroutine(DeleteSetProfile());
        }

        /// <summary>
        /// Waits for the profile view to open, that is 0.9 s and then until the pop-up animation
        /// stops, before playing the deletion animation. The last argument is false only for slot
        /// number 4.
        /// </summary>
        IEnumerator DeleteSetProfile()
        {
            MainMenuScreenHandler.Instance.OpenMenu(MainMenuScreenHandler.MainMenuView.ProfileView);
            yield return new WaitForSeconds(0.9f);
            while (MenuPopUp.Instance.AnimationRunning)
            {
                yield return null;
            }

            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuDeleteProfile);

            yield return StartCoroutine(mProfileToDelete.DeletionAnimation(0.5f, 0.3f, mProfileToDelete.GetProfilSlotNumber() !=  4));

            // Moving the slot to the end of its siblings and then renumbering shifts the remaining
            // profiles down by one. Example: deleting slot 2 of 4 makes the old slots 3 and 4
            // become 2 and 3.
            mProfileToDelete.transform.SetAsLastSibling();

            UpdateAllProfileNumbers();

            // This check runs before the slot's save game is cleared, so it asks whether some
            // other slot is already empty. If one is, the deleted slot is hidden so only one empty
            // slot shows; otherwise it fades in as the new empty slot.
            if (EmptyProfileExists())
            {
                mProfileToDelete.gameObject.SetActive(false);
            }
            else
            {
                mProfileToDelete.SetActiveImmediately(false);
                StartCoroutine(mProfileToDelete.FadeInAnimation(0.5f));
            }

            mProfileToDelete.SetSaveGame(null);

            EnableSlotsOccupiedLabel();
            ResetProfileForDeletion();
            // Every filled slot is saved again under its new number before the last local and the
            // last cloud profile are deleted.
            UpdateSlotSaveGameFiles();
            SaveGameManager.Instance.DeleteLastExistingLocalSaveGame();
            SteamCloudReadWrite.DeleteLastExistingProfile();
        }

        /// <summary>
        /// Saves each filled slot again through SetNewSaveGameToSlot, which takes the file name
        /// from the slot's current number.
        /// </summary>
        private void UpdateSlotSaveGameFiles()
        {
            for (int i = 0; i < ProfileSlots.Length; i++)
            { 
                UIProfileSlot slot = ProfileSlots[i];
                if (slot.AttachedSaveGame != null)
                {
                    SetNewSaveGameToSlot(slot, slot.AttachedSaveGame);
                }
            }
        }


        /// <summary>
        /// Clears the wizard's inputs and hides the under-16 toggle. The recruiter window's own
        /// creation state is reset as well.
        /// </summary>
        private void ResetAllElementsUsedDuringProfileCreation()
        {
            PortraitSelector.ResetPortrait();
            ProfileNameInputField.text = string.Empty;
            ProfileEMailInputField.text = string.Empty;
            TermsOfConditionToggle.isOn = false;

            IsUnder16YearsToggle.isOn = false;
            ShowUnder16Toggle(false);
            RecruiterSelectionWindow.ResetAllElementsUsedDuringProfileCreation();
        }

        private void ResetAllElementsUsedDuringAptitudeTest()
        {
            StartCoroutine(ResetAllElementsUsedDuringAptitudeTestRoutine());
        }

        /// <summary>
        /// Runs only if the aptitude test scene is loaded. Its running flows are reset and awaited
        /// before the scene is unloaded. The logo is shown in either case.
        /// </summary>
        private IEnumerator ResetAllElementsUsedDuringAptitudeTestRoutine()
        {
            string aptTestSceneName = GameSceneManager.GetSceneName(GameSceneManager.GameScenes.AptitueTest);

            if (SceneManager.GetSceneByName(aptTestSceneName).isLoaded)
            {
                if (FlowFSMController.GetInstance() != null)
                {
                    yield return StartCoroutine(FlowFSMController.GetInstance().ResetCurrentFlows());
                }

                SceneManager.UnloadScene(SceneManager.GetSceneByName(aptTestSceneName));
            }
            LogoAnimationPlayer.Instance.ShowLogo(true);
        }

        /// <summary>
        /// The slot is hidden at once while the wizard runs. The connection check is started here
        /// because step 2 reads its result, LastInternetConnectionTestResult, to choose between
        /// online and offline mode.
        /// </summary>
        public void LaunchProfileCreation(UIProfileSlot slot)
        {
            mNewProfileSlot = slot;
            NewlyCreatedProfile = new SaveGame();

            slot.SetActiveImmediately(false);
            StartCoroutine(MailChimpSubscriber.Instance.CheckInternetConnectionExists());
            OpenProfileCreationStep1(true);
        }

        /// <summary>
        /// Step 1 has no Previous button.
        /// </summary>
        public void OpenProfileCreationStep1(bool animated)
        {
            PreviousStepButton.gameObject.SetActive(false);

            // RemoveAllListeners removes only listeners added at runtime, so after this Next calls
            // exactly one step handler.
            NextStepButton.onClick.RemoveAllListeners();
            NextStepButton.onClick.AddListener(ProceedToProfileCreationStep2);
            NextStepButton.GetComponentInChildren<TextMeshProUGUI>().text = "Next step";

            ProfileCreationErrorMsgLabel.gameObject.SetActive(false);
            MainMenuScreenHandler.Instance.OpenMenu
                (MainMenuScreenHandler.MainMenuView.CreateProfile_Step1, animated, animated);
        }

        /// <summary>
        /// An error flash still running on the terms label from step 3 is stopped and the label's
        /// colour restored, because the user can come back here from step 3.
        /// </summary>
        public void OpenProfileCreationStep2(bool animated)
        {
            if (mMissingStringAnimationCoroutine != null)
            {
                StopCoroutine(mMissingStringAnimationCoroutine);
                TOCLabel.color = mNormalTOCLabelColor;
                mMissingStringAnimationCoroutine = null;
            }

            PreviousStepButton.gameObject.SetActive(true);

            PreviousStepButton.onClick.RemoveAllListeners();
            UnityAction onClickAction = () => { OpenProfileCreationStep1(true); };
            PreviousStepButton.onClick.AddListener(onClickAction);

            NextStepButton.onClick.RemoveAllListeners();
            NextStepButton.onClick.AddListener(ProceedToProfileCreationStep3);
            NextStepButton.GetComponentInChildren<TextMeshProUGUI>().text = "Next step";

            if (MailChimpSubscriber.Instance.LastInternetConnectionTestResult)
            {
                //online mode:
                Step2TitleLabel.text = "DID YOU KNOW?";

                // The applicant count is shown only when this product flag is set and Steam is
                // initialised; otherwise a fixed line is shown.
                if (ProductManager.IsKeepingAnEye && SteamManager.Initialized)
                {
                    var steamStats = SteamStatsAndAchievements.Instance;
                    var applicantsCount = steamStats.GetTotalRegisteredProfilesAmount();
                    // A count above 1 gives "1 OF n", for example "1 OF 57"; a count of 1 or less
                    // gives the "first applicant" line.
                    if(applicantsCount > 1)
                    {
                        Step2ApplicantsLabel.text = $"YOU ARE 1 OF {applicantsCount} ACCEPTED APPLICANTS.";
                    }
                    else
                    {
                        Step2ApplicantsLabel.text = $"YOU ARE THE FIRST ACCEPTED APPLICANT.";
                    }
                }
                else
                {
                    Step2ApplicantsLabel.text = $"ORWELL FOLLOWS THE PRINCIPLES OF THE ETHICAL CODEX.";
                }

                ProfileEMailInputField.enabled = true;
                ProfileEMailInputField.placeholder.color = mNormalPlaceholderColor;
            }
            else
            {
                //offline mode:
                Step2TitleLabel.text = "NO CONNECTION";
                Step2ApplicantsLabel.text = "GO ONLINE TO SIGN-UP FOR OUR NEWSLETTER.";

                // Offline, the e-mail field is disabled and its placeholder greyed, since no
                // newsletter sign-up can happen.
                ProfileEMailInputField.enabled = false;
                ProfileEMailInputField.placeholder.color = Color.grey;
            }

            ProfileCreationErrorMsgLabel.gameObject.SetActive(false);


            // If the toggle is already on, as when the user comes back from step 3, it stays
            // visible. Otherwise the group is hidden without a fade and the flag cleared, so a
            // valid e-mail already typed reveals it again through EvaluateEmailInput.
            if (IsUnder16YearsToggle.isOn)
            {
                ShowUnder16Toggle(true);
            }
            else
            {
                IsUnder16YearsToggle.gameObject.SetActive(false);
                IsUnder16YearsLabel.gameObject.SetActive(false);
                IsUnder16YearsNoteLabel.gameObject.SetActive(false);
                mIsUnder16ToggleActive = false;
                EvaluateEmailInput(ProfileEMailInputField.text);
            }

            MainMenuScreenHandler.Instance.OpenMenu
                (MainMenuScreenHandler.MainMenuView.CreateProfile_Step2, animated, animated);

        }

        public void OpenProfileCreationStep3(bool animated)
        {
            PreviousStepButton.gameObject.SetActive(true);

            PreviousStepButton.onClick.RemoveAllListeners();
            UnityAction onClickAction = () => { OpenProfileCreationStep2(true); };
            PreviousStepButton.onClick.AddListener(onClickAction);

            NextStepButton.onClick.RemoveAllListeners();
            NextStepButton.onClick.AddListener(FinishProfileCreation);
            NextStepButton.GetComponentInChildren<TextMeshProUGUI>().text = "Finish";

            ProfileCreationErrorMsgLabel.gameObject.SetActive(false);
            MainMenuScreenHandler.Instance.OpenMenu
                (MainMenuScreenHandler.MainMenuView.CreateProfile_Step3, animated, animated);

        }

        /// <summary>
        /// The portrait counts as missing when PlayerPortrait is -1 and there is no custom portrait
        /// file name. The name counts as missing when SplitNameAndCreateJson returns null or an
        /// empty string. Both checks always run, so both errors can be shown together.
        /// </summary>
        public void ProceedToProfileCreationStep2()
        {
            //error handling and safety:
            bool error = false;
            bool error2 = false;

            if (NewlyCreatedProfile.PlayerPortrait == -1 && string.IsNullOrEmpty(NewlyCreatedProfile.CustomPortaitFileName))
            {
                if (mMissingPortraitAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingPortraitAnimationCoroutine);
                }
                // Restarts the portrait flash, which fades MissingPortraitImage from opaque white
                // to transparent over 3 seconds.
                mMissingPortraitAnimationCoroutine = StartCoroutine(FadeInMissingProfilePortraitAnimation(3));

                error = true;
            }

            string jsonString = MailChimpSubscriber.SplitNameAndCreateJson(ProfileNameInputField.text, false);
            if (string.IsNullOrEmpty(jsonString))
            {
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                }
                mMissingStringAnimationCoroutine = StartCoroutine(FadeInInputPlaceholderAnimation(3, ProfileNamePlaceholderLabel, mNormalPlaceholderColor));

                error2 = true;
            }
            else
            {
                NewlyCreatedProfile.PlayerName = jsonString;
                Debug.Log("Name passed: " + NewlyCreatedProfile.PlayerName);
            }

            // The message lists the errors in order, with a line break between them only when both
            // apply.
            if (error || error2)
            {
                ProfileCreationErrorMsgLabel.text = string.Empty;
                if (error)
                {
                    ProfileCreationErrorMsgLabel.text += "Please choose a profile picture.";
                }
                if (error && error2)
                {
                    ProfileCreationErrorMsgLabel.text += System.Environment.NewLine;
                }
                if (error2)
                {
                    ProfileCreationErrorMsgLabel.text += "Please enter a name.";
                }
                ProfileCreationErrorMsgLabel.gameObject.SetActive(true);
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuError);
            }
            else
            {
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
                OpenProfileCreationStep2(true);
            }
        }

        /// <summary>
        /// Passes when the toggle is on, when the e-mail is empty, or when the e-mail is valid.
        /// Example: "abc" with the toggle off is neither valid nor empty, so the e-mail label
        /// flashes red and an error is shown.
        /// </summary>
        public void ProceedToProfileCreationStep3()
        {
            if ((MailChimpSubscriber.IsValidEmail(ProfileEMailInputField.text) && IsUnder16YearsToggle.isOn == false)
                || string.IsNullOrEmpty(ProfileEMailInputField.text) || IsUnder16YearsToggle.isOn)
            {
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
                // Instead of opening step 3, this starts the aptitude test; step 3 opens when the
                // test ends.
                StartCoroutine(LaunchAptitudeTest());
            }
            else
            {
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                }
                mMissingStringAnimationCoroutine = StartCoroutine(FadeInInputPlaceholderAnimation(3, ProfileEMailInputLabel, mNormalPlaceholderColor));

                ProfileCreationErrorMsgLabel.text = "Please enter a valid email address.";
                ProfileCreationErrorMsgLabel.gameObject.SetActive(true);
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuError);
            }
        }

        /// <summary>
        /// Needs LaunchProfileCreation to have run first, because mNewProfileSlot is used without a
        /// null check. The slot is shown again before creation state is cleared.
        /// </summary>
        public void CancelProfileCreation()
        {
            mNewProfileSlot.SetActiveImmediately(true);
            mNewProfileSlot = null;
            NewlyCreatedProfile = null;

            if (mMissingStringAnimationCoroutine != null)
            {
                StopCoroutine(mMissingStringAnimationCoroutine);
            }
            ResetAllElementsUsedDuringProfileCreation();

            MainMenuScreenHandler.Instance.OpenMenu
                (MainMenuScreenHandler.MainMenuView.ProfileView);

            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuCancel);
        }

        /// <summary>
        /// Loads the aptitude test beside the main menu, now that the applicant's e-mail and
        /// recruiter are known. Its flow hands in the test's documents; once they are in, its first
        /// step opens, the Next button steps on, and its end hands back to the wizard's last step.
        /// </summary>
        private IEnumerator LaunchAptitudeTest()
        {
            // Hides the main menu views and the Previous button, since the test cannot step
            // backwards.
            MainMenuScreenHandler.Instance.OpenMenu(MainMenuScreenHandler.MainMenuView.None, false, true);
            PreviousStepButton.gameObject.SetActive(false);
            // Loaded additively, so the main menu scene and this component stay loaded.
            yield return SceneManager.LoadSceneAsync(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.AptitueTest), LoadSceneMode.Additive);

            AptitudeTestScreenHandler test = AptitudeTestScreenHandler.Instance;
            // Waits until the test screen reports that it can open its first screen.
            while (!test.CanOpenNextScreen())
            {
                yield return null;
            }
            // When the test ends, its scene is unloaded and the wizard opens step 3.
            test.OnMainMenuFirstStartEnded.AddListener(() =>
            {
                ResetAllElementsUsedDuringAptitudeTest();
                OpenProfileCreationStep3(true);
            });
            NextStepButton.onClick.RemoveAllListeners();
            NextStepButton.onClick.AddListener(OpenNextAptitudeTestStep);
            test.OpenMenu(AptitudeTestScreenHandler.AptitudeTestView.AptitudeTest_Step1, true, true);
        }

        /// <summary>
        /// Steps through the test by adding 1 to the current view, so the test's view values must
        /// be consecutive. When no further screen can open, the test's end event fires.
        /// </summary>
        private void OpenNextAptitudeTestStep()
        {
            AptitudeTestScreenHandler test = AptitudeTestScreenHandler.Instance;
            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuNextStep);
            if (test.CanOpenNextScreen())
            {
                test.OpenMenu(test.CurrentlyOpenView + 1, true, true);
            }
            else
            {
                test.OnMainMenuFirstStartEnded.Invoke();
            }
        }

        public void CancelAptitudeTest()
        {
            ResetAllElementsUsedDuringAptitudeTest();
        }

        /// <summary>
        /// Creation finishes only with the terms toggle on. The e-mail is sent to the mail-list
        /// subscriber only when the under-16 toggle is off.
        /// </summary>
        public void FinishProfileCreation()
        {
            if (TermsOfConditionToggle.isOn)
            {
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                    TOCLabel.color = mNormalTOCLabelColor;
                    mMissingStringAnimationCoroutine = null;
                }

                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuCreateProfile);

                if (!IsUnder16YearsToggle.isOn)
                {
                    MailChimpSubscriber.Instance.SubscibeToMailList(NewlyCreatedProfile.PlayerName, ProfileEMailInputField.text);
                }

                MainMenuScreenHandler.Instance.OpenMenu
                    (MainMenuScreenHandler.MainMenuView.CreateProfile_Complete_Loading, true);

                // The loading bar is set full because creating a profile has no progress to
                // report.
                SavegameLoadingBar.fillAmount = 1f;

                ProfileLoadingStatusLabel.text = "Setting up profile";
                SaveAndReset();
            }
            else
            {
                ProfileCreationErrorMsgLabel.gameObject.SetActive(true);
                ProfileCreationErrorMsgLabel.text = "You must agree to the stated terms.";
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                }
                // Without consent the terms label flashes red and fades back to its normal colour
                // over 3 seconds.
                mMissingStringAnimationCoroutine = StartCoroutine(FadeInInputPlaceholderAnimation(3, TOCLabel, mNormalTOCLabelColor));
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuError);
            }
        }

        private void SaveAndReset()
        {
            StartCoroutine(SaveAndResetRoutine());
        }

        
        /// <summary>
        /// The slot is copied to a local first because SaveNewProfileToSlot clears mNewProfileSlot.
        /// </summary>
        private IEnumerator SaveAndResetRoutine()
        {
            UIProfileSlot safeNewSlot = mNewProfileSlot;
            SaveNewProfileToSlot(safeNewSlot);

            ResetAllElementsUsedDuringProfileCreation();

            NoProfilesFirstStartLabelsParent.gameObject.SetActive(false);
            ProfilesExistLabelsParent.gameObject.SetActive(true);

            SaveGameManager manager = SaveGameManager.Instance;
            manager.LoadSaveGameOnStart = false;
            // The save name uses the slot number, so the game is updated under that profile's
            // name.
            manager.SavingSaveGameName = SaveGameManager.SAVEGAME_DEFAULT_NAME + safeNewSlot.GetProfilSlotNumber();
            manager.UpdateGame(safeNewSlot.AttachedSaveGame);

            // With arguments 5 and 3 the intro starts 5+5+3 = 13 seconds later.
            StartCoroutine(WaitThenPerformProfileFinishedAnimation(5, 3));

            NoProfileFirstStart = false;
            yield break;
        }

        /// <summary>
        /// Returns without writing when the save game has no custom portrait file name. Otherwise
        /// it saves the texture under that name.
        /// </summary>
        private void SaveCustomPortraitToFile(SaveGame savegame, Texture2D tex)
        {
            if (string.IsNullOrEmpty(savegame.CustomPortaitFileName))
            {
                return;
            }
            else
            {
                TextureTools.SaveTextureToFile(tex, savegame.CustomPortaitFileName);
                Debug.Log("Custom portrait created at path '" + savegame.CustomPortaitFileName + "'");
            }
        }

        public void LaunchIntro()
        {
            GameSceneLoader.Instance.ActivateIntroScene();
            StartCoroutine(GameSceneLoader.Instance.WaitForIntroSceneLoadedAndUpdated());
        }

        /// <summary>
        /// Waits loadingTime, fades the second FadeInOutAnimator on the completion view and shows
        /// "Logging in". It then waits loadingTime again, plays the loader's completion animation
        /// and waits fadeTime before the intro starts. The completion view needs at least two
        /// FadeInOutAnimator components.
        /// </summary>
        IEnumerator WaitThenPerformProfileFinishedAnimation(float loadingTime, float fadeTime)
        {
            yield return new WaitForSeconds(loadingTime);

            StartCoroutine(MainMenuScreenHandler.Instance.CreateProfile_Complete.GetComponents<FadeInOutAnimator>()[1].FadeAllAtOnce(true, MainMenuScreenHandler.DEFAULT_TRANSITION_TIME));
            ProfileLoadingStatusLabel.text = "Logging in";

            yield return new WaitForSeconds(loadingTime);
            StartCoroutine(ProfileLoadingAnimation.StopAndDoCompletionAnimation(() => { AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuLoadingFinished); }));
            yield return new WaitForSeconds(fadeTime);

            LaunchIntro();
        }

        /// <summary>
        /// After the new profile is written, the first slot without a save game is shown, moved to
        /// the end and made the new empty slot. If all four slots are full, none is shown.
        /// </summary>
        private void SaveNewProfileToSlot(UIProfileSlot profileSlot)
        {
            SetNewSaveGameToSlot(profileSlot, NewlyCreatedProfile,true);
            NewlyCreatedProfile = null;
            mNewProfileSlot = null;

            for (int i = 0; i < ProfileSlots.Length; i++)
            {
                UIProfileSlot slot = ProfileSlots[i];
                if (slot.AttachedSaveGame == null)
                {
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                    slot.SetActiveImmediately(true);
                    break;
                }
            }
            UpdateAllProfileNumbers();
            EnableSlotsOccupiedLabel();
        }

        /// <summary>
        /// SavingSaveGameName is set from the slot number just before the write, so each slot's
        /// save goes under its own name.
        /// </summary>
        private void SetNewSaveGameToSlot(UIProfileSlot profileSlot, SaveGame savegame ,bool newProfile = false)
        {
            profileSlot.SetSaveGame(savegame);
            if (newProfile)
            {
                profileSlot.SetActiveImmediately(true);
            }

            SaveGameManager manager = SaveGameManager.Instance;
            manager.SavingSaveGameName = SaveGameManager.SAVEGAME_DEFAULT_NAME + profileSlot.GetProfilSlotNumber();
            manager.SaveSessionToFile(false, savegame, true);
        }


        /// <summary>
        /// Hidden slots count too: a hidden slot with no save game makes this return true.
        /// </summary>
        private bool EmptyProfileExists()
        {
            for (int i = 0; i < ProfileSlots.Length; i++)
            {
                if (ProfileSlots[i].AttachedSaveGame == null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls made while _isLoadingProfile is set are ignored, so repeated login clicks start
        /// only one load.
        /// </summary>
        public void LaunchProfileAndGameSceneLoading(SaveGame session, int profileNumber)
        {
            if (_isLoadingProfile)
            {
                return;
            }

            AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuLogin);
            _isLoadingProfile = true;
            ProfileLoadingStatusLabel.text = "Logging in";
            MainMenuScreenHandler.Instance.OpenMenu
                (MainMenuScreenHandler.MainMenuView.CreateProfile_Complete_Loading, true);

            StartCoroutine(LoadSaveAndStartGame(session, profileNumber));
        }

        /// <summary>
        /// After a 3-second wait the game scene is activated, and the chosen save is applied under
        /// the profile's save name.
        /// </summary>
        private IEnumerator LoadSaveAndStartGame(SaveGame session, int profileNumber)
        {
            yield return new WaitForSeconds(3f);
            GameSceneLoader.Instance.ActivateGameScene();
            SaveGameManager saveGameManager = SaveGameManager.Instance;
            saveGameManager.LoadSaveGameOnStart = false;
            saveGameManager.SavingSaveGameName = (SaveGameManager.SAVEGAME_DEFAULT_NAME + profileNumber);
            saveGameManager.UpdateGame(session);
            yield return StartCoroutine(WaitForGameSceneLoadedAndUpdated());
        }

        /// <summary>
        /// A pending intro-scene load is activated and awaited, then unloaded, before the game
        /// scene load is awaited. This keeps the intro out of the way of the game.
        /// </summary>
        private IEnumerator WaitForGameSceneLoadedAndUpdated()
        {
            if (GameSceneLoader.LoadingIntroSceneOperation != null)
            {
                GameSceneLoader.Instance.ActivateIntroScene();
                while (!GameSceneLoader.LoadingIntroSceneOperation.isDone)
                {
                    yield return null;
                }
                GameSceneManager.UnloadScene(GameSceneManager.GameScenes.Intro);
            }
            while (!GameSceneLoader.LoadingGameSceneOperation.isDone)
            {
                yield return null;
            }
            // The game scene becomes the active scene before the save is applied to it.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(GameSceneManager.GetSceneName(GameSceneManager.GameScenes.Game)));

            SaveGameManager saveGameManager = SaveGameManager.Instance;
            // While the manager is still applying the save, the loading bar follows its progress
            // every frame.
            while (saveGameManager.UpdatingGameFromSaveGame)
            {
                SavegameLoadingBar.fillAmount = saveGameManager.GetCurrentLoadingProgress(false);
                yield return null;
            }

            yield return StartCoroutine(ProfileLoadingAnimation.StopAndDoCompletionAnimation(() => { AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuLoadingFinished); }));
            yield return new WaitForSeconds(1f);
            // The flag is cleared only after the completion animation and one more second, just
            // before the main menu scene is unloaded.
            _isLoadingProfile = false;

            GameSceneManager.UnloadScene(GameSceneManager.GameScenes.MainMenu);
        }

        /// <summary>
        /// Each slot recomputes its own number, for example after a sibling reorder.
        /// </summary>
        void UpdateAllProfileNumbers()
        {
            for (int i = 0; i < ProfileSlots.Length; i++)
            {
                ProfileSlots[i].UpdatePorfileSlotNumber();
            }
        }

        public void SetProfileForDeletion(UIProfileSlot profile)
        {
            mProfileToDelete = profile;
        }

        public void SetProfileForRewinding(UIProfileSlot profile)
        {
            mProfileToRewind = profile;
        }

        public void ResetProfileForDeletion()
        {
            mProfileToDelete = null;
        }

        public void ResetProfileForRewinding()
        {
            mProfileToRewind = null;
        }

        /// <summary>
        /// Lerps from the current alpha with a t that keeps growing, so the fade speeds up and
        /// reaches exactly 1 once t passes 1. With time 0.5 the rate is 2, so it ends in about half
        /// a second.
        /// </summary>
        IEnumerator ProfileFadeInAnimation(CanvasGroup group, float time)
        {
            float i = 0f;
            float rate = 1f / time;
            while (i < 1f)
            {
                i += Time.deltaTime * rate;
                group.alpha = Mathf.Lerp(group.alpha, 1f, i);
                yield return null;
            }
        }

        /// <summary>
        /// Starts the image opaque white, then lerps it toward transparent, reaching full
        /// transparency after about `time` seconds.
        /// </summary>
        IEnumerator FadeInMissingProfilePortraitAnimation(float time)
        {
            float i = 0f;
            float rate = 1f / time;

            MissingPortraitImage.color = Color.white;
            while (i < 1f)
            {
                i += Time.deltaTime * rate;
                MissingPortraitImage.color = Color.Lerp(MissingPortraitImage.color, new Color(1, 1, 1, 0), i);
                yield return null;
            }
            mMissingPortraitAnimationCoroutine = null;
        }

        /// <summary>
        /// Sets the label red, then lerps it back to defaultColor. When it ends it clears the
        /// shared string-flash handle, whichever label it was flashing.
        /// </summary>
        IEnumerator FadeInInputPlaceholderAnimation(float time, TextMeshProUGUI label, Color defaultColor)
        {
            float i = 0f;
            float rate = 1f / time;

            label.color = Color.red;
            while (i < 1f)
            {
                i += Time.deltaTime * rate;
                label.color = Color.Lerp(label.color, defaultColor, i);
                yield return null;
            }
            mMissingStringAnimationCoroutine = null;
        }

        /// <summary>
        /// The chosen sprite goes on the selector's own Image and is also passed to the selector.
        /// </summary>
        public void SetCustomPortrait(Sprite sprite)
        {
            Image image = PortraitSelector.GetComponent<Image>();
            image.sprite = sprite;
            PortraitSelector.SetCustomPortrait(sprite);
        }

        /// <summary>
        /// The placeholder text is cleared so that it does not show behind the name.
        /// </summary>
        public void SetCustomName(string name)
        {
            ProfileNamePlaceholderLabel.text = string.Empty;
            ProfileNameInputField.text = name;
            Instance.ProfileNameInputLabel.text = name;
        }

        /// <summary>
        /// Clears the name, then appends one character every delayPerChar seconds. A ten-character
        /// name takes 1 second at the default 0.1 s. A null name leaves the field empty.
        /// </summary>
        public IEnumerator SetCustomNameAnimated(string name, float delayPerChar = 0.1f)
        {
            SetCustomName(string.Empty);
            if (name == null)
            {
                yield break;
            }
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                ProfileNameInputField.text += chars[i];
                yield return new WaitForSeconds(delayPerChar);
            }
        }

        public string GetProfileEMailText()
        {
            return ProfileEMailInputField.text;
        }

        /// <summary>
        /// Shows the under-16 toggle as soon as the text is a valid e-mail. Invalid text does not
        /// hide it again.
        /// </summary>
        private void EvaluateEmailInput(string inputText)
        {
            if (MailChimpSubscriber.IsValidEmail(inputText))
            {
                ShowUnder16Toggle(true);
            }
        }

        /// <summary>
        /// Does nothing if the toggle group is already in the requested state. A running fade is
        /// stopped before the visibility changes, and only showing the group starts a new fade.
        /// </summary>
        private void ShowUnder16Toggle(bool b)
        {
            if(mIsUnder16ToggleActive == b)
            {
                return;
            }
            if (m16YearsAnimationCoroutine != null)
            {
                StopCoroutine(m16YearsAnimationCoroutine);
            }
            IsUnder16YearsToggle.gameObject.SetActive(b);
            IsUnder16YearsLabel.gameObject.SetActive(b);
            IsUnder16YearsNoteLabel.gameObject.SetActive(b);
            if (b)
            {
                m16YearsAnimationCoroutine = StartCoroutine(Under16FadeAnimator.FadeAllAtOnce(true, 2f, 0.4f));
            }
            mIsUnder16ToggleActive = b;
        }

        /// <summary>
        /// The field is enabled only when the user is not under 16 and the last connection test
        /// succeeded; otherwise it is disabled and greyed. Any running error flash is stopped in
        /// both cases so that it cannot recolour the label afterwards.
        /// </summary>
        private void UpdateMailInputField(bool isUnder16Years)
        {
            //ONLINE:
            if (!isUnder16Years && MailChimpSubscriber.Instance.LastInternetConnectionTestResult)
            {
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                }
                ProfileEMailInputLabel.color = mNormalPlaceholderColor;
                ProfileEMailInputField.placeholder.color = mNormalPlaceholderColor;

                ProfileEMailInputField.enabled = true;
                ProfileEMailInputField.targetGraphic.color = Color.white;
            }
            else
            {
                //OFFLINE:
                if (mMissingStringAnimationCoroutine != null)
                {
                    StopCoroutine(mMissingStringAnimationCoroutine);
                }
                ProfileEMailInputLabel.color = DISABLED_LABEL_COLOR;
                ProfileEMailInputField.placeholder.color = DISABLED_LABEL_COLOR;

                ProfileEMailInputField.enabled = false;
                ProfileEMailInputField.targetGraphic.color = DISABLED_LABEL_COLOR;
            }
        }
    }
}
