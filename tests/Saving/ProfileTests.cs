/*
 * Drives the main menu's profile screen through the engine harness. Each test builds the screen
 * and writes profiles locally or to the Steam cloud. It then clicks controls through their
 * pointer-click handlers and runs simulated time so fades and view changes finish before it
 * asserts on slots, wizard views, written files and mailing-list requests. The wizard tests go
 * from portrait and name to e-mail, through the AptitueTest scene and on to the terms step, with a
 * local MailChimpServer recording subscriptions. The rewind and load tests build flow days with
 * FlowBuilder and check what the save keeps and what the game scene restores.
 */
using System;
using System.IO;
using System.Linq;
using MailChimp;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Saving;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static ProfileScreen;

public class ProfileTests : EngineTest
{
    /// <summary>
    /// Absolute path of the default local save folder, where the tests expect profile files named
    /// profile1.osg, profile2.osg and so on, counting from 1.
    /// </summary>
    private readonly string _saves;

    public ProfileTests()
    {
        _saves = SaveGameManager.GetDefaultLocalSavegamePath().FullName;
    }

    public override void Dispose()
    {
        // The exhibition-mode test sets this process-wide variable, so it is cleared here before
        // the base cleanup runs.
        Environment.SetEnvironmentVariable("GAME_EXHIBITION_MODE", null);
        base.Dispose();
    }

    private ProfileScreen Start(int profiles, string mailServerUrl = "")
    {
        // Start(n) names profiles "Player 1" to "Player n" and passes each index as both numeric
        // arguments of Save. Enumerable.Range(1, 0) is empty, so Start(0) writes an empty array.
        ProfileScreen screen = Build(mailServerUrl);
        WriteProfiles(screen.Saves, Enumerable.Range(1, profiles).Select(i => Save("Player " + i, i, i)).ToArray());
        // The tests read slot contents only after this frame has run on the freshly written files.
        Engine.Frame();
        return screen;
    }

    private static bool[] Shown(ProfileScreen screen)
    {
        // Active state of each slot in slot order; the tests compare it with four-element arrays.
        return screen.Slots.Select(s => s.gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void StartListsTheLocalProfilesInTheirSlotsWithOneEmptySlot()
    {
        ProfileScreen screen = Start(2);

        Assert.True(File.Exists(Path.Combine(_saves, "profile2.osg")));
        // The third slot holds no save, so the null-conditional gives null for it; Take(3) leaves
        // out the fourth slot, which stays hidden.
        Assert.Equal(new[] { "Player 1", "Player 2", null }, screen.Slots.Take(3).Select(s => s.AttachedSaveGame?.PlayerName));
        Assert.Equal(new[] { true, true, true, false }, Shown(screen));
        Assert.Equal("Day 2", screen.Slots[1].DayOnDutyLabel.text);
        // The Orwell id label is derived from the player name, so slot 2 must match the id of
        // "Player 2" and not that of "Player 1".
        Assert.Equal(UIProfileSlot.GetOrwellId("Player 2"), screen.Slots[1].OrwellIdLabel.text);
        Assert.NotEqual(UIProfileSlot.GetOrwellId("Player 1"), screen.Slots[1].OrwellIdLabel.text);
        // Profile numbers are one-based and two-digit: slot index 1 shows "Profile 02".
        Assert.Equal("Profile 02", screen.Slots[1].ProfileNumberLabel.text);
        Assert.True(screen.Slots[2].EmptySlotInfo.activeSelf);
        Assert.False(screen.Profiles.NoProfileFirstStart);
        Assert.True(screen.Profiles.ProfilesExistLabelsParent.activeSelf);
        Assert.False(screen.Profiles.SlotsOccupiedLabel.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, new[] { true, false, false, false }, true)]
    [InlineData(1, new[] { true, true, false, false }, false)]
    [InlineData(4, new[] { true, true, true, true }, false)]
    public void SlotsAreFilledFromTheSavesInOrder(int saves, bool[] shown, bool firstStart)
    {
        // With 0 saves only the first slot shows, along with the first-start labels. With 1 save
        // two slots show. With 4 saves all slots are filled and the slots-occupied label appears,
        // since no empty slot is left.
        ProfileScreen screen = Start(saves);

        Assert.Equal(shown, Shown(screen));
        // Math.Min caps the filled count at the four slots.
        Assert.Equal(Math.Min(saves, 4), screen.Slots.Count(s => s.AttachedSaveGame != null));
        Assert.Equal(saves >= 4, screen.Profiles.SlotsOccupiedLabel.gameObject.activeSelf);
        Assert.Equal(firstStart, screen.Profiles.NoProfileFirstStart);
        Assert.Equal(firstStart, screen.Profiles.NoProfilesFirstStartLabelsParent.activeSelf);
    }

    [Fact]
    public void CloudProfilesComeBeforeTheLocalOnes()
    {
        ProfileScreen screen = Build();
        WriteProfiles(screen.Saves, Save("Local"), Save("Local too"));
        // Once a SteamManager exists, the slots are filled from the cloud copy. Slot 1 holds the
        // cloud save and slot 2 stays empty although two local files exist.
        new GameObject("Steam").AddComponent<SteamManager>();
        SteamCloudReadWrite.WriteSessionToSteamFolder(Save("Cloud"), "profile1.osg");
        Engine.Frame();

        Assert.Equal("Cloud", screen.Slots[0].AttachedSaveGame.PlayerName);
        Assert.Null(screen.Slots[1].AttachedSaveGame);
    }

    private static void Click(UnityEngine.UI.Selectable control)
    {
        ((UnityEngine.EventSystems.IPointerClickHandler)control).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Engine.RunFor(0.7f);
    }

    /// <summary>Chooses a portrait and a name in the wizard's first step, then an e-mail in its second.</summary>
    private static void FillFirstSteps(ProfileManager p)
    {
        p.PortraitSelector.TogglePortraitDrawer();
        // Button index 1 in the opened drawer picks a portrait; the validation test shows that
        // step 1 will not advance without one.
        Click(p.PortraitSelector.PortraitDrawer.GetComponentsInChildren<UnityEngine.UI.Button>()[1]);
        p.ProfileNameInputField.text = "Tom";
        Click(p.NextStepButton);
        // The e-mail is filled but not submitted, so callers can toggle the under-16 option before
        // pressing Next themselves.
        p.ProfileEMailInputField.text = "tom@example.org";
    }

    /// <summary>Steps through the aptitude test that the wizard's second step hands on to.</summary>
    private static void PassAptitudeTest(ProfileManager p)
    {
        // One press per test document, with 0.3 s before each so the step can settle. After the
        // eighth press the aptitude test hands back to the wizard's third step.
        for (int step = 0; step < 8; step++)
        {
            Engine.RunFor(0.3f);
            Click(p.NextStepButton);
        }
    }

    [Fact]
    public void TheAptitudeTestLoadsFromTheWizardStepsThroughItsDocumentsAndHandsBack()
    {
        ProfileScreen screen = Start(1);
        ProfileManager p = screen.Profiles;
        // Clicking the empty second slot opens the profile creation wizard.
        screen.Slots[1].OnPointerClick(null);
        Engine.RunFor(0.7f);
        FillFirstSteps(p);
        // Next on step 2 loads the AptitueTest scene and hides step 2.
        Click(p.NextStepButton);
        Assert.True(SceneManager.GetSceneByName("AptitueTest").isLoaded);
        Assert.False(screen.Menu.CreateProfile_Step2.gameObject.activeSelf);

        Person applicant = Cosmos.GetInstance().GetPerson("CHAR_TASK");
        AptitudeTestScreenHandler test = AptitudeTestScreenHandler.Instance;
        // At each of the eight steps the presenter shows the matching screen document and that
        // step's canvas is fully visible. The profile panel is fully visible only from the second
        // step on.
        for (int step = 0; step < 8; step++)
        {
            Engine.RunFor(0.3f);
            Assert.Same(screen.TestDocuments[step], test.WebsitePresenter.CurrentDocument);
            Assert.Equal(1f, screen.TestSteps[step].GetComponent<CanvasGroup>().alpha);
            Assert.Equal(step > 0, test.Profile.GetComponent<CanvasGroup>().alpha == 1f);
            Click(p.NextStepButton);
        }
        Assert.Equal("tom@example.org", applicant.GetData(Person.BaseData.DateOfBirth)[0].Text);
        Assert.Equal("N/A", applicant.GetData(Person.BaseData.Residence)[0].Text);
        // After the last step the menu is on step 3 and the test scene is no longer loaded.
        Assert.Equal(MainMenuScreenHandler.MainMenuView.CreateProfile_Step3, screen.Menu.CurrentlyOpenView);
        Assert.False(SceneManager.GetSceneByName("AptitueTest").IsValid());

        // Going back and then forward again reloads the test at its first document.
        Click(p.PreviousStepButton);
        Click(p.NextStepButton);
        Engine.RunFor(0.3f);
        Assert.Same(screen.TestDocuments[0], AptitudeTestScreenHandler.Instance.WebsitePresenter.CurrentDocument);
        // a step opened without its fade hands the buttons back at once
        Engine.RunFor(1f);
        AptitudeTestScreenHandler.Instance.OpenMenu(AptitudeTestScreenHandler.AptitudeTestView.AptitudeTest_Step2);
        Engine.RunFor(1f);
        Assert.True(p.NextStepButton.interactable);
        // Cancelling while the test scene is loaded unloads it and returns to the profile list,
        // and no exception may have been logged along the way.
        Click(p.CancelProfileCreationButton);
        Assert.False(SceneManager.GetSceneByName("AptitueTest").IsValid());
        Assert.Equal(MainMenuScreenHandler.MainMenuView.ProfileView, screen.Menu.CurrentlyOpenView);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }

    [Fact]
    public void TheWizardNamesEachMistakeThenWritesTheProfileAndSubscribes()
    {
        var server = new MailChimpServer();
        server.Start();
        try
        {
            // The server's URL is handed to the screen so subscription requests reach the local
            // server.
            ProfileScreen screen = Start(1, server.Url);
            ProfileManager p = screen.Profiles;
            TextMeshProUGUI error = p.ProfileCreationErrorMsgLabel;
            screen.Slots[1].OnPointerClick(null);
            // RunUntil waits up to 5 s of simulated time for the mailing list's connection test to
            // succeed, and the assertion fails if it doesn't.
            Assert.True(Engine.RunUntil(() => screen.MailingList.LastInternetConnectionTestResult, 5f));
            Engine.RunFor(0.7f);
            Assert.False(screen.Menu.ProfileView.gameObject.activeSelf);

            Click(p.NextStepButton);
            // With neither portrait nor name set, both errors are reported, joined by a newline in
            // that order.
            Assert.Equal("Please choose a profile picture." + Environment.NewLine + "Please enter a name.", error.text);
            p.PortraitSelector.TogglePortraitDrawer();
            Click(p.PortraitSelector.PortraitDrawer.GetComponentsInChildren<UnityEngine.UI.Button>()[2]);
            // The leading, trailing and repeated spaces are collapsed to single spaces in the
            // written name, as checked further down.
            p.ProfileNameInputField.text = "  Ada   Lovelace ";
            Click(p.NextStepButton);
            Assert.Equal(MainMenuScreenHandler.MainMenuView.CreateProfile_Step2, screen.Menu.CurrentlyOpenView);
            Assert.False(error.gameObject.activeSelf);
            Assert.Equal("DID YOU KNOW?", p.Step2TitleLabel.text);

            // An address with nothing after the @ is refused.
            p.ProfileEMailInputField.text = "ada@";
            Click(p.NextStepButton);
            Assert.Equal("Please enter a valid email address.", error.text);
            p.ProfileEMailInputField.text = "ada@example.org";
            Assert.True(p.IsUnder16YearsToggle.gameObject.activeSelf);
            Click(p.NextStepButton);
            PassAptitudeTest(p);
            // Next after the aptitude test, without the terms toggle, reports the terms error and
            // writes no file for the new profile.
            Click(p.NextStepButton);
            Assert.Equal("You must agree to the stated terms.", error.text);
            Assert.False(File.Exists(Path.Combine(_saves, "profile2.osg")));

            Click(p.TermsOfConditionToggle);
            Click(p.NextStepButton);
            // Finishing with the terms accepted sends exactly one subscription; the rest of the
            // test runs after it arrives.
            Assert.True(Engine.RunUntil(() => server.Subscriptions.Count == 1, 5f));

            // The new profile is the second save, after the one written by Start(1).
            SaveGame written = screen.Saves.GetAllSaveGamesWithPath()[1];
            Assert.Equal("Ada Lovelace", written.PlayerName);
            // Portrait button index 2 in the drawer gives PlayerPortrait 2.
            Assert.Equal(2, written.PlayerPortrait);
            Assert.Equal("Ada Lovelace", screen.Slots[1].AttachedSaveGame.PlayerName);
            Assert.Null(screen.Slots[2].AttachedSaveGame);
            // The next empty slot moves to the third position, labelled "Profile 03", fully
            // visible and interactable.
            Assert.Equal("Profile 03", screen.Slots[2].ProfileNumberLabel.text);
            Assert.Equal((1f, true), (screen.Slots[2].GetComponent<CanvasGroup>().alpha, screen.Slots[2].GetComponent<CanvasGroup>().interactable));
            Assert.Equal("ada@example.org", server.Subscriptions[0].EmailAddress);
            // The name is split at the space into the first-name and last-name fields of the
            // request body.
            Assert.Contains("\"FNAME\":\"Ada\"", server.Subscriptions[0].Body);
            Assert.Contains("\"LNAME\":\"Lovelace\"", server.Subscriptions[0].Body);
        }
        finally
        {
            // Stopping in finally ends the server even when an assertion above fails.
            server.Stop();
        }
    }

    [Fact]
    public void AnApplicantUnder16IsNotSubscribed()
    {
        var server = new MailChimpServer();
        server.Start();
        try
        {
            ProfileScreen screen = Start(0, server.Url);
            ProfileManager p = screen.Profiles;
            screen.Slots[0].OnPointerClick(null);
            Engine.RunFor(0.7f);
            // Opening and cancelling once first checks that the slot's canvas group returns to
            // full alpha, so the slot can be opened again.
            Click(p.CancelProfileCreationButton);
            Assert.Equal(1f, screen.Slots[0].GetComponent<CanvasGroup>().alpha);
            screen.Slots[0].OnPointerClick(null);
            Assert.True(Engine.RunUntil(() => screen.MailingList.LastInternetConnectionTestResult, 5f));
            Engine.RunFor(0.7f);
            Assert.Equal(MainMenuScreenHandler.MainMenuView.CreateProfile_Step1, screen.Menu.CurrentlyOpenView);
            FillFirstSteps(p);
            // With the under-16 toggle on, the profile is still written but no subscription is
            // sent.
            Click(p.IsUnder16YearsToggle);
            Click(p.NextStepButton);
            PassAptitudeTest(p);
            Click(p.TermsOfConditionToggle);
            Click(p.NextStepButton);

            Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(_saves, "profile1.osg")), 5f));
            // After the file appears, one more second gives any late request time to arrive before
            // asserting that none did.
            Engine.RunFor(1f);
            Assert.Empty(server.Subscriptions);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ExhibitionModeWalksThroughTheWizardByItself()
    {
        // With this variable set, the wizard completes by itself within 40 s of simulated time,
        // using the configured exhibition name and portrait 0.
        Environment.SetEnvironmentVariable("GAME_EXHIBITION_MODE", "1");
        ProfileScreen screen = Start(0);

        Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(_saves, "profile1.osg")), 40f));

        SaveGame written = screen.Saves.GetAllSaveGamesWithPath()[0];
        Assert.Equal(GameConfiguration.GetExhibitionModeProfileName(), written.PlayerName);
        Assert.Equal(0, written.PlayerPortrait);
        // The event system object stays inactive after the unattended run.
        Assert.False(screen.Profiles._eventSystemGO.activeSelf);
        Assert.False(screen.Profiles.NoProfileFirstStart);
    }

    [Fact]
    public void DeletingAProfileRenumbersTheRestAndRemovesTheLastFiles()
    {
        ProfileScreen screen = Build();
        // Steam is present, so the deletion can be checked both in the local folder and in the
        // cloud.
        new GameObject("Steam").AddComponent<SteamManager>();
        WriteProfiles(screen.Saves, Save("First"), Save("Second"), Save("Third"));
        Engine.Frame();

        Click(screen.Slots[1].OptionsButton);
        // Deleting from slot 2's options asks for confirmation in a popup that names the profile.
        screen.Options.DeleteCurrentProfile();
        Assert.True(screen.PopUp.IsPopUpActive);
        Assert.Equal("Second", screen.PopUp.DialogueRow2Label.text);
        // Half a second lets the popup finish opening before Yes is clicked.
        Engine.RunFor(0.5f);
        Click(screen.PopUp.YesButton);
        Engine.RunFor(2f);

        // Deleting profile 2 of three moves the third save down into its place and removes
        // profile3.osg, both locally and in the cloud.
        Assert.Equal(new[] { "First", "Third" }, screen.Saves.GetAllSaveGamesWithPath().Select(s => s.PlayerName));
        Assert.False(File.Exists(Path.Combine(_saves, "profile3.osg")));
        Assert.Equal(new[] { "First", "Third" }, SteamCloudReadWrite.GetAllProfileSaveGames().Select(s => s.PlayerName));
        Assert.False(SteamRemoteStorage.FileExists("profile3.osg"));
        // The slot object at index 1 takes number 4 and is hidden. The others take 1, 2 and 3,
        // leaving the object at index 3 as the shown empty slot.
        Assert.Equal(new[] { 1, 4, 2, 3 }, screen.Slots.Select(s => s.GetProfilSlotNumber()));
        Assert.Equal(new[] { true, false, true, true }, Shown(screen));
        Assert.Null(screen.Slots[3].AttachedSaveGame);
        Assert.False(screen.PopUp.IsPopUpActive);
    }

    private static NewDataChunkState Chunk(long id, string chunkId)
    {
        // Builds a NewDataChunkState with the given flow id and sets the chunk id it refers to.
        NewDataChunkState state = FlowBuilder.State<NewDataChunkState>(id);
        state._chunkId = chunkId;
        return state;
    }

    [Fact]
    public void RewindingToAnEpisodeDropsTheLaterDaysAndLoadsTheProfile()
    {
        // Three days with states 1 and 2, 10 and 11, and 20 and 21. The save executes every state
        // except 21 and has discovered all three chunks.
        FlowBuilder.Day(0, FlowBuilder.State<TestState>(1), Chunk(2, "c0"));
        FlowBuilder.Day(1, FlowBuilder.State<TestState>(10), Chunk(11, "c1"));
        FlowBuilder.Day(2, FlowBuilder.State<TestState>(20), Chunk(21, "c2"));
        SaveGame played = Save("Winston", 3, 3);
        played.ExecutedStates.AddRange(new long[] { 1, 2, 10, 11, 20 });
        foreach (long id in played.ExecutedStates)
        {
            played.SessionStates.Add(id, new StateInfo { IfElseOutcome = -1 });
        }
        foreach (string chunk in new[] { "c0", "c1", "c2" })
        {
            played.SessionChunks.Add(chunk, new ChunkInfo { WasDiscovered = true });
        }
        // A waiting count and an active ticker are set so the rewind can be seen to clear them.
        played.WaitingStateCounts.Add(11, 2);
        played.TickerIsActive = true;
        SaveGameManager.SetStoryCompletionInData();
        ProfileScreen screen = Start(1);
        // The files are rewritten so the played save becomes profile2, and it is then attached to
        // slot 2 directly.
        WriteProfiles(screen.Saves, Save("Julia"), played);
        screen.Slots[1].SetSaveGame(played);

        Click(screen.Slots[1].OptionsButton);
        Assert.Equal("Days on duty: 3", screen.Options._profileDayOnDuty.text);
        UIEpisodeSlot[] episodes = screen.Options.GetComponentsInChildren<UIEpisodeSlot>();
        // Clicking the fourth episode slot leaves no selection, while clicking the second selects
        // episode two.
        episodes[3].OnPointerClick(null);
        Assert.Null(screen.Options.SelectedEpisode);
        episodes[1].OnPointerClick(null);
        Assert.Equal("Episode Two: A Place where there is No Darkness", screen.Options._selectedEpisodeLabel.text);
        screen.Options.RewindSaveGame();
        Engine.RunFor(0.5f);
        Click(screen.PopUp.YesButton);

        SaveGame rewound = screen.Saves.GetAllSaveGamesWithPath()[1];
        // Rewinding to episode two keeps only day 0's states and chunk. It sets day 0's condition
        // count to 2, clears the waiting counts and the ticker, and opens the debriefing. Counts
        // of [2, 0, 0, 0, 0] give a current day of 1.
        Assert.Equal(new long[] { 1, 2 }, rewound.ExecutedStates);
        Assert.Equal(new long[] { 1, 2 }, rewound.SessionStates.Keys.OrderBy(k => k));
        Assert.Equal(new[] { "c0" }, rewound.SessionChunks.Keys);
        Assert.Equal(new[] { 2, 0, 0, 0, 0 }, rewound.DayConditionMetCounts);
        Assert.Empty(rewound.WaitingStateCounts);
        Assert.True(rewound.DebriefingIsOpened);
        Assert.False(rewound.TickerIsActive);
        Assert.Equal(1, rewound.GetCurrentDay());
        // After the confirmation, the rewound save is loaded under the name profile2.
        Assert.Equal(MainMenuScreenHandler.MainMenuView.CreateProfile_Complete_Loading, screen.Menu.CurrentlyOpenView);
        Assert.Equal("profile2", screen.Saves.SavingSaveGameName);
    }

    [Fact]
    public void RewindingToTheFirstEpisodeStartsANewSaveWithTheSamePlayer()
    {
        ProfileScreen screen = Build();
        screen.Saves.SavingSaveGameName = "profile1";
        SaveGame played = Save("Winston", 3, 3);
        played.CustomPortaitFileName = "portrait.png";
        played.ExecutedStates.Add(1);

        SaveGame session = played;
        // Rewinding to index 0 replaces the ref argument with a new session for the same player,
        // portrait and custom portrait file. It empties the executed states, makes the new session
        // current and saves it as the first profile on day 1.
        screen.Saves.RewindSavegame(0, ref session);

        Assert.NotSame(played, session);
        Assert.Same(screen.Saves.CurrentSession, session);
        Assert.Equal(("Winston", 3, "portrait.png"), (session.PlayerName, session.PlayerPortrait, session.CustomPortaitFileName));
        Assert.Empty(session.ExecutedStates);
        Assert.Equal(1, screen.Saves.GetAllSaveGamesWithPath()[0].GetCurrentDay());
    }

    [Fact]
    public void SettingsButtonShowsOnlyOnTheProfileViewAndOpensTheSettings()
    {
        ProfileScreen screen = Build();
        SettingsButton button = null;
        UnityEngine.UI.Image image = null;
        // The button is added under the menu inside Engine.Build. It starts hidden and
        // transparent, then shows once the profile view has opened.
        Engine.Build(() =>
        {
            image = SceneParts.Add<UnityEngine.UI.Image>("SettingsButton", screen.Menu.transform);
            button = image.gameObject.AddComponent<SettingsButton>();
        });
        Assert.False(button.gameObject.activeSelf);
        Assert.Equal(0f, image.color.a);

        Engine.RunFor(0.5f);
        Assert.Equal(MainMenuScreenHandler.MainMenuView.ProfileView, screen.Menu.CurrentlyOpenView);
        Assert.True(button.gameObject.activeSelf);
        Assert.Equal(1f, image.color.a);

        // The click opens the settings and stops the image taking raycasts at once; the button is
        // hidden and transparent again after half a second.
        button.OnPointerClick(null);
        Assert.Equal(MainMenuScreenHandler.MainMenuView.Settings, screen.Menu.CurrentlyOpenView);
        Assert.False(image.raycastTarget);
        Engine.RunFor(0.5f);
        Assert.False(button.gameObject.activeSelf);
        Assert.Equal(0f, image.color.a);
    }

    [Fact]
    public void LoadingAProfileActivatesTheGameSceneAndRestoresTheSave()
    {
        NewBookmarkState bookmark = FlowBuilder.State<NewBookmarkState>(1);
        bookmark._documentId = "page";
        FlowData day = FlowBuilder.Day(0, bookmark);
        DesktopScene game = null;
        DocumentImageButtonLink link = null;
        SceneManager.RegisterScene("Intro", () => { });
        // The Game scene builds a desktop from the one-day flow, with a bookmark state for "page",
        // a link to "site" and two image chunks sharing the id ch_d1.
        SceneManager.RegisterScene("Game", () =>
        {
            game = new DesktopScene(day);
            link = SceneParts.Add<DocumentImageButtonLink>("link", game.Header.transform);
            link._documentLinkId = "site";
            foreach (string page in new[] { "page 1", "page 2" })
            {
                ImageDataChunk chunk = new GameObject(page).AddComponent<ImageDataChunk>();
                chunk.Id = "ch_d1";
                chunk._chunkUIUnlocked = true;
                chunk.Initialize();
            }
        });
        // The save marks the bookmark as found and visited, the link target as visited and the
        // chunk as ignored, so each can be checked after loading.
        SaveGame save = Save("Winston");
        save.ExecutedStates.Add(1);
        save.SessionStates.Add(1, new StateInfo { IfElseOutcome = -1 });
        save.DayConditionMetCounts[0] = 1;
        save.TickerIsActive = true;
        save.SessionBookmarks.Add("site", new BookmarkInfo { FoundDuringSession = true, WasVisited = true });
        save.VisitedHyperLinkTargetIds.Add("site");
        save.SessionChunks.Add("ch_d1", new ChunkInfo { WasDiscovered = true, IsIgnored = true });
        ProfileScreen screen = Build();
        // The GameSceneLoader performs the scene switch that the profile click starts.
        Engine.Build(() => new GameObject("GameSceneLoader").AddComponent<GameSceneLoader>());
        WriteProfiles(screen.Saves, save);
        Engine.Frame();

        screen.Slots[0].OnPointerClick(null);
        // The click shows "Logging in" at once; the test then waits for the Game scene to become
        // active and for the save to finish applying.
        Assert.Equal("Logging in", screen.Profiles.ProfileLoadingStatusLabel.text);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game", 10f));
        Assert.True(Engine.RunUntil(() => !screen.Saves.UpdatingGameFromSaveGame, 10f));

        Assert.Same(SaveGameManager.Instance, screen.Saves);
        Assert.Equal("Winston", screen.Saves.GetProfilePlayerName());
        Assert.Equal(1f, screen.Saves.GetCurrentLoadingProgress(false));
        // The bookmark is restored without a notification, the link counts as visited, and both
        // chunks with the shared id end up ignored.
        Assert.True(game.Reader.BookmarkPresenter.HasBookmark("site"));
        Assert.False(game.Reader.BookmarkPresenter._bookmarkParent.Find("page").GetComponent<BookmarkEntry>()._notification.activeSelf);
        Assert.True(link.WasVisited);
        Assert.True(Engine.RunUntil(() => Cosmos.GetInstance().GetDataChunks("ch_d1").All(c => c.IsIgnored), 5f));
        Assert.True(screen.Saves.CurrentSession.SessionChunks["ch_d1"].IsIgnored);
        // The registered Intro scene is never loaded along this path.
        Assert.False(SceneManager.GetSceneByName("Intro").IsValid());
    }
}
