/*
 * Runs main menu components in the engine harness and checks what they show over time: a view
 * switch with its fade and click lock, recruiter choice from saves, the loading bar, the intro's
 * hand-off to the game scene, the logo sequence and the loading icon's completion flip. Each test
 * builds objects in Engine.Build, then advances with Frame, RunFor or RunUntil before asserting.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static SceneParts;

public class MainMenuScreenTests : EngineTest
{
    [Fact]
    public void ViewButtonSwitchesTheViewAndIgnoresClicksUntilEnabledAgain()
    {
        MainMenuScreenHandler menu = null;
        SwitchMainMenuViewButton button = null;
        Button next = null;
        Engine.Build(() =>
        {
            var master = new GameObject("Master");
            menu = new GameObject("MainMenu").AddComponent<MainMenuScreenHandler>();
            menu.CreateProfile_Master = master;
            menu.ProfileView = View("ProfileView", master.transform);
            menu.Settings = View("Settings", master.transform);
            next = Add<Button>("Next", menu.Settings.transform);
            button = Add<Image>("SettingsButton", menu.ProfileView.transform).gameObject.AddComponent<SwitchMainMenuViewButton>();
            button.SwitchToView = MainMenuScreenHandler.MainMenuView.Settings;
        });
        Engine.Frame();

        // Clicking with a null event at once turns off the button's raycast target and makes the
        // target view's Next button non-interactive, so further clicks are ignored during the
        // switch.
        button.OnPointerClick(null);
        Assert.False(button.GetComponent<Image>().raycastTarget);
        Assert.False(next.interactable);
        // At 0.25 seconds the old view is expected to be mid fade-out, below half alpha. After
        // 0.75 seconds in total it is deactivated, and the Settings view is fully shown with its
        // button usable again.
        Engine.RunFor(0.25f);
        Assert.True(menu.ProfileView.GetComponent<CanvasGroup>().alpha < 0.5f);
        Engine.RunFor(0.5f);
        Assert.False(menu.ProfileView.gameObject.activeSelf);
        Assert.Equal(1f, menu.Settings.GetComponent<CanvasGroup>().alpha);
        Assert.True(next.interactable);

        // Opening a view through the handler turns the button's raycast target back on, so it
        // accepts clicks again.
        menu.OpenMenu(MainMenuScreenHandler.MainMenuView.ProfileView);
        Assert.True(button.GetComponent<Image>().raycastTarget);
    }

    [Fact]
    public void RecruiterIsChosenFromTheCompanionGamesSavesOrLeftAnonymous()
    {
        SaveGameManager saves = null;
        Engine.Build(() => saves = new GameObject("SaveGameManager").AddComponent<SaveGameManager>());
        // Saves are written while the other product is current; the finally block restores the
        // base product even if saving throws, so the rest of the test runs under the base product.
        ProductManager.CurrentProduct = ProductManager.KEEPING_AN_EYE;
        try
        {
            saves.SavingSaveGameName = "profile1";
            saves.SaveSessionToFile(false, new SaveGame { PlayerName = "Ada Grey" }, true);
        }
        finally
        {
            ProductManager.CurrentProduct = ProductManager.BASE_GAME;
        }

        RecruiterSelectionWindow window = null;
        UIEpisodeSlot[] slots = new UIEpisodeSlot[4];
        // An action holds the build so the same window, with four episode slots and their lock
        // overlays, can be rebuilt after more saves exist.
        System.Action build = () =>
        {
            var go = new GameObject("RecruiterSelection");
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Add<UIEpisodeSlot>("Slot" + i, go.transform);
                slots[i].LockedOverlay = Child("Lock", slots[i].transform);
            }
            window = go.AddComponent<RecruiterSelectionWindow>();
            window._recruiterNameLabel = Add<TextMeshProUGUI>("Name");
            window._recruiterIdLabel = Add<TextMeshProUGUI>("Id");
            window._recruiterInfoParent = new GameObject("Info");
            window._recruiterAvailableLabel = new GameObject("Available");
            window._noRecruiterAvailableLabel = new GameObject("NoneAvailable");
            window._confirmRecruiterSelectionButton = Add<Button>("Confirm");
            window._noRecruiterSelectedWarning = new GameObject("Warning");
        };
        Engine.Build(build);
        RecruiterSelectionWindow.ResetAllElementsUsedDuringProfileCreation();

        window.OnOpened();
        // One save shows two slots: the saved player's and, as the clicks below confirm, an
        // anonymous one. The other two slots stay hidden, and Confirm is disabled until something
        // is picked.
        Assert.Equal(new[] { true, true, false, false }, slots.Select(s => s.gameObject.activeSelf));
        Assert.False(window._confirmRecruiterSelectionButton.interactable);
        Assert.True(window._recruiterAvailableLabel.activeSelf);

        slots[0].OnPointerClick(null);
        Assert.Equal("Ada Grey", window._recruiterNameLabel.text);
        // The id label must match UIProfileSlot.GetOrwellId for the same name, so both places
        // compute the id alike.
        Assert.Equal(UIProfileSlot.GetOrwellId("Ada Grey"), window._recruiterIdLabel.text);
        Assert.True(window._confirmRecruiterSelectionButton.interactable);
        Assert.False(window._noRecruiterSelectedWarning.activeSelf);
        Assert.Equal("Ada Grey", window.GetSelectedRecruiterSaveGame().PlayerName);

        // Picking the anonymous slot returns the first slot's scale to one within 0.3 seconds and
        // hides the recruiter info. It also shows the warning and leaves the selected save null
        // and the name empty.
        slots[1].OnPointerClick(null);
        Engine.RunFor(0.3f);
        Assert.Equal(Vector3.one, slots[0].transform.localScale);
        Assert.False(window._recruiterInfoParent.activeSelf);
        Assert.True(window._noRecruiterSelectedWarning.activeSelf);
        Assert.Null(window.GetSelectedRecruiterSaveGame());
        Assert.Equal(string.Empty, window.GetSelectedRecruiterName());

        // more saves than slots: the last slot still leaves the recruiter anonymous
        ProductManager.CurrentProduct = ProductManager.KEEPING_AN_EYE;
        try
        {
            for (int i = 2; i <= 4; i++)
            {
                saves.SavingSaveGameName = "profile" + i;
                saves.SaveSessionToFile(false, new SaveGame { PlayerName = "Recruiter " + i }, true);
            }
        }
        finally
        {
            ProductManager.CurrentProduct = ProductManager.BASE_GAME;
        }
        Engine.Build(build);
        RecruiterSelectionWindow.ResetAllElementsUsedDuringProfileCreation();
        window.OnOpened();
        // With four saves and four slots every slot is shown, and the last slot still selects no
        // save and shows the warning.
        Assert.All(slots, s => Assert.True(s.gameObject.activeSelf));
        slots[3].OnPointerClick(null);
        Assert.Null(window.GetSelectedRecruiterSaveGame());
        Assert.True(window._noRecruiterSelectedWarning.activeSelf);
    }

    [Fact]
    public void LoadingBarFollowsTheOperationFillsUpAndFadesOut()
    {
        AssetLoadingBar bar = null;
        Engine.Build(() =>
        {
            new GameObject("Reader").AddComponent<Reader>();
            new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
            bar = Add<Image>("LoadingBar").gameObject.AddComponent<AssetLoadingBar>();
        });
        SceneManager.RegisterScene("Website", () => new GameObject("Page"));
        Engine.Frame();
        Image image = bar.GetComponent<Image>();
        Assert.Equal(0f, image.color.a);

        AsyncOperation operation = SceneManager.LoadSceneAsync("Website", LoadSceneMode.Additive);
        // Holding activation back keeps the load from finishing, so the bar is expected to rest at
        // 0.9 fill and be fully opaque after half a second.
        operation.allowSceneActivation = false;
        bar.ShowLoadingBar(operation);
        Engine.RunFor(0.5f);
        Assert.True(bar.IsActive);
        Assert.Equal(0.9f, image.fillAmount);
        Assert.Equal(1f, image.color.a);

        // Releasing activation lets the operation complete. Within 0.2 seconds the fill reaches 1
        // and the bar is inactive, and 0.4 seconds later its alpha is back to 0.
        operation.allowSceneActivation = true;
        Engine.RunFor(0.2f);
        Assert.Equal(1f, image.fillAmount);
        Assert.False(bar.IsActive);
        Engine.RunFor(0.4f);
        Assert.Equal(0f, image.color.a);
    }

    /// <summary>
    /// Runs once with a fullscreen loading screen in the main menu scene and once without; only the
    /// final fade checks differ.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void IntroPlaysInItsSceneAndEscapeHandsOnToTheGameScene(bool withLoadingScreen)
    {
        Cursor.visible = true;
        VideoPlayer video = null;
        GameObject skipLabel = null;
        SceneManager.RegisterScene("MainMenu", () =>
        {
            new GameObject("GameSceneLoader").AddComponent<GameSceneLoader>();
            if (withLoadingScreen) new GameObject("LoadingScreen").AddComponent<FullscreenLoadingScreen>();
        });
        SceneManager.RegisterScene("Intro", () =>
        {
            var go = new GameObject("Intro");
            video = go.AddComponent<VideoPlayer>();
            video.clip = new VideoClip(60, 25);
            go.AddComponent<AudioSource>();
            IntroPlayer intro = go.AddComponent<IntroPlayer>();
            intro._vPlayer = video;
            intro._videoCanvas = Add<RawImage>("VideoCanvas");
            intro._skipLabel = skipLabel = new GameObject("SkipLabel");
            intro._skipLabelDisplayDuration = 2f;
        });
        SceneManager.RegisterScene("Game", () => new GameObject("Desktop"));
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        Assert.False(SceneManager.GetSceneByName("Intro").isLoaded);

        // The intro scene is activated and its waiting coroutine started by hand. Once Intro is
        // active the main menu scene must be gone and the game scene not yet loaded.
        GameSceneLoader.Instance.ActivateIntroScene();
        GameSceneLoader.Instance.StartCoroutine(GameSceneLoader.Instance.WaitForIntroSceneLoadedAndUpdated());
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Intro", 1f));
        Assert.False(SceneManager.GetSceneByName("MainMenu").IsValid());
        Assert.False(SceneManager.GetSceneByName("Game").isLoaded);

        // Half a second in, the video is playing and the cursor hidden; one frame after Space the
        // skip label is shown.
        Engine.RunFor(0.5f);
        Assert.True(video.isPlaying);
        Assert.False(Cursor.visible);
        Input.Press(KeyCode.Space);
        Engine.Frame();
        Assert.True(skipLabel.activeSelf);

        // Escape ends the intro: the game scene becomes active within five seconds, the intro
        // scene is unloaded and the cursor is visible again.
        Input.Press(KeyCode.Escape);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game", 5f));
        Assert.False(SceneManager.GetSceneByName("Intro").IsValid());
        Assert.True(Cursor.visible);
        Assert.True(Time.time > 1.8f);
        if (!withLoadingScreen) return;

        // The loading screen is still nearly opaque when the game scene activates and is fully
        // faded out 1.6 seconds later.
        CanvasGroup loadingScreen = FullscreenLoadingScreen.Instance.GetComponent<CanvasGroup>();
        Assert.True(loadingScreen.alpha > 0.9f);
        Engine.RunFor(1.6f);
        Assert.Equal(0f, loadingScreen.alpha);
    }

    [Fact]
    public void LogoPlaysItsVideoWithTheBootSoundThenShowsTheStaticLogo()
    {
        AudioSource sound = null;
        Engine.Build(() => sound = Sound("main_menu_boot").GetComponent<AudioSource>());
        LogoAnimationPlayer logo = null;
        Image staticLogo = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Logo");
            RawImage raw = go.AddComponent<RawImage>();
            go.AddComponent<VideoPlayer>().clip = new VideoClip(1.5, 25);
            logo = go.AddComponent<LogoAnimationPlayer>();
            staticLogo = Add<Image>("StaticLogo");
            logo.StaticLogo = staticLogo;
        });
        RawImage video = logo.GetComponent<RawImage>();
        Engine.Frame();
        // After the first frame the video image is hidden and the static logo transparent. The
        // boot sound is expected by 0.6 seconds, and the video playing and shown by 0.9.
        Assert.False(video.enabled);
        Assert.Equal(0f, staticLogo.color.a);

        Engine.RunFor(0.6f);
        Assert.True(sound.isPlaying);
        Engine.RunFor(0.3f);
        Assert.True(logo.GetComponent<VideoPlayer>().isPlaying);
        Assert.True(video.enabled);

        // Within three more seconds the clip ends, which hides the video image and logs its end
        // message; four seconds later the static logo is almost fully opaque.
        Engine.RunFor(3f);
        Assert.False(video.enabled);
        Assert.Contains(Debug.Messages, m => m.text == "end of video reached");
        Engine.RunFor(4f);
        Assert.True(staticLogo.color.a > 0.99f);

        logo.ShowLogo(false);
        Assert.False(logo.gameObject.activeSelf);
        Assert.False(staticLogo.enabled);
    }

    [Fact]
    public void LoadingIconSpinsUntilTheCompletionFlipShowsTheFinishedImage()
    {
        LoadingScreenAnimation animation = null;
        Image icon = null, finished = null;
        Engine.Build(() =>
        {
            var go = new GameObject("Loading");
            icon = Add<Image>("Icon");
            icon.transform.SetParent(new GameObject("IconParent").transform);
            finished = Add<Image>("Finished");
            animation = go.AddComponent<LoadingScreenAnimation>();
            animation.LoadingIcon = icon;
            animation.FinishedImage = finished;
            // AnimationCurve.Linear from (0, 1) to (1, 1) is constant 1, so the speed-up curve
            // stays at 1 across its range.
            animation.SpeedUpCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        });
        Assert.False(finished.gameObject.activeSelf);
        Engine.RunFor(0.5f);
        Assert.NotEqual(0f, icon.transform.eulerAngles.z);

        bool done = false;
        // The completion routine is started by hand with a callback that sets done. By its end the
        // icon's parent has turned 90 degrees about y and the finished image is shown facing
        // front. After that the icon's z angle no longer changes.
        animation.StartCoroutine(animation.StopAndDoCompletionAnimation(() => done = true));
        Assert.True(Engine.RunUntil(() => done, 2f));
        Assert.Equal(90f, icon.transform.parent.eulerAngles.y, 2);
        Assert.True(finished.gameObject.activeSelf);
        Assert.Equal(0f, finished.transform.eulerAngles.y, 2);
        float angle = icon.transform.eulerAngles.z;
        Engine.RunFor(0.2f);
        Assert.Equal(angle, icon.transform.eulerAngles.z);
    }
}
