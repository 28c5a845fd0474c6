#pragma warning disable SYSLIB0050
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Orwell.Saving;
using Steamworks;
using UnityEngine;
using Xunit;
using static ProfileScreen;

public class SaveFileTests : EngineTest
{
    private readonly string _saves;
    private readonly SaveGameManager _manager;

    public SaveFileTests()
    {
        _saves = SaveGameManager.GetDefaultLocalSavegamePath().FullName;
        // One frame lets the manager's start-up run before any test uses it.
        _manager = new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
        Engine.Frame();
    }

    private static SaveGame FullSave(int chunks = 2)
    {
        // Chunk entries are submitted on even indices and ignored on multiples of three: chunk0 is
        // both, chunk1 neither, chunk3 only ignored.
        SaveGame save = Save("Ada Lovelace", 4, 2);
        save.CustomPortaitFileName = "custom.png";
        save.SessionBookmarks.Add("site", new BookmarkInfo { AppType = 3, Index = 2, WasVisited = true, FoundDuringSession = true });
        save.SessionBookmarksFoundAtDay.Add("site", 1);
        for (int i = 0; i < chunks; i++)
        {
            save.SessionChunks.Add("chunk" + i, new ChunkInfo { WasDiscovered = true, WasSubmitted = i % 2 == 0, IsIgnored = i % 3 == 0 });
        }
        save.WaitingStateCounts.Add(7, 3);
        save.VisitedHyperLinkTargetIds.Add("site");
        save.ExecutedStates.AddRange(new long[] { 5, 7 });
        save.SessionStates.Add(5, new StateInfo { IfElseOutcome = 1 });
        save.LevelFlowVersionNumbers[1] = 2;
        save.TickerIsActive = true;
        save.DebriefingIsOpened = true;
        return save;
    }

    private static void AssertSameSession(SaveGame expected, SaveGame actual)
    {
        // The collection asserts below compare dictionaries and lists by content, not by
        // reference.
        Assert.Equal((expected.PlayerName, expected.PlayerPortrait, expected.CustomPortaitFileName, expected.AppID),
            (actual.PlayerName, actual.PlayerPortrait, actual.CustomPortaitFileName, actual.AppID));
        Assert.Equal(expected.SessionBookmarks, actual.SessionBookmarks);
        Assert.Equal(expected.SessionBookmarksFoundAtDay, actual.SessionBookmarksFoundAtDay);
        Assert.Equal(expected.SessionChunks, actual.SessionChunks);
        Assert.Equal(expected.WaitingStateCounts, actual.WaitingStateCounts);
        Assert.Equal(expected.SessionStates, actual.SessionStates);
        Assert.Equal(expected.VisitedHyperLinkTargetIds, actual.VisitedHyperLinkTargetIds);
        Assert.Equal(expected.ExecutedStates, actual.ExecutedStates);
        Assert.Equal(expected.DayConditionMetCounts, actual.DayConditionMetCounts);
        Assert.Equal(expected.LevelFlowVersionNumbers, actual.LevelFlowVersionNumbers);
        Assert.Equal((expected.TickerIsActive, expected.DebriefingIsOpened), (actual.TickerIsActive, actual.DebriefingIsOpened));
    }

    /// <summary>Writes the save as an older build did, without the named fields.</summary>
    private class OlderSaveWriter : ISerializationSurrogate
    {
        /// <summary>
        /// Entry names to leave out; set when the writer is created in WriteOlderSave.
        /// </summary>
        public string[] Missing;

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Collects everything SaveGame writes into a scratch SerializationInfo, then copies
            // across each entry whose name is not in Missing, keeping its declared type.
            var all = new SerializationInfo(typeof(SaveGame), new FormatterConverter());
            ((SaveGame)obj).GetObjectData(all, context);
            foreach (SerializationEntry entry in all)
            {
                if (!Missing.Contains(entry.Name))
                {
                    info.AddValue(entry.Name, entry.Value, entry.ObjectType);
                }
            }
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Only writing goes through this surrogate; the manager reads the file without this
            // selector.
            throw new NotSupportedException();
        }
    }

    private void WriteOlderSave(string name, SaveGame save, params string[] missing)
    {
        var selector = new SurrogateSelector();
        // StreamingContextStates.All makes the surrogate apply in whatever context the formatter
        // serializes in.
        selector.AddSurrogate(typeof(SaveGame), new StreamingContext(StreamingContextStates.All), new OlderSaveWriter { Missing = missing });
        // Prepares the save's serialized fields before the surrogate reads them through
        // GetObjectData.
        save.OnBeforeSerialize();
        // The save folder may not exist yet in a fresh test run.
        Directory.CreateDirectory(_saves);
        using (Stream stream = File.Create(Path.Combine(_saves, name)))
        {
            new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, save);
        }
    }

    [Fact]
    public void ASavedSessionReadsBackEqual()
    {
        SaveGame save = FullSave();
        WriteProfiles(_manager, save);

        Assert.True(File.Exists(Path.Combine(_saves, "profile1.osg")));
        AssertSameSession(save, _manager.GetAllSaveGamesWithPath().Single());

        // a file holding any other type than a save's own is refused before that type is built
        byte[] other = SteamCloudReadWrite.ObjectToByteArray(new System.Collections.ArrayList { "Ada Lovelace" });
        // The same byte conversion refuses an ArrayList payload with a SerializationException.
        Assert.Throws<SerializationException>(() => SteamCloudReadWrite.ByteArrayToObject(other));
    }

    [Fact]
    public void AnOlderSaveWithoutTheOptionalFieldsStillLoadsButOneWithoutARequiredFieldDoesNot()
    {
        // profile1 lacks only optional fields and loads with empty or default values. profile2
        // lacks DebriefingIsOpened and is left out of the list, so Single finds just profile1.
        WriteOlderSave("profile1.osg", FullSave(), "_bookmarkFoundPresenceIds", "_bookmarkFoundInfos", "_waitingStateIds",
            "_waitingStateCounts", "CustomPortaitFileName", "AppID");
        WriteOlderSave("profile2.osg", FullSave(), "DebriefingIsOpened");

        SaveGame old = _manager.GetAllSaveGamesWithPath().Single();
        Assert.Equal("Ada Lovelace", old.PlayerName);
        Assert.Empty(old.SessionBookmarksFoundAtDay);
        Assert.Empty(old.WaitingStateCounts);
        Assert.Null(old.CustomPortaitFileName);
        Assert.Equal(0u, old.AppID);
        Assert.Equal(2, old.SessionChunks.Count);
        // With the waiting counts gone, asking for state 7 gives -1.
        Assert.Equal(-1, _manager.RequestWaitingStateCount(7));
    }

    [Fact]
    public void ASaveIsExportedAsTextPlainOrCompressedAndAsJsonThatImportsBack()
    {
        // A thousand chunks make the text large enough for compression to shorten it.
        SaveGame save = FullSave(1000);
        WriteProfiles(_manager, save);
        // The export methods read the profile at LoadingSaveGamePath and write profile1.txt and
        // profile1.json beside it.
        _manager.LoadingSaveGamePath = Path.Combine(_saves, "profile1.osg");
        string text = Path.Combine(_saves, "profile1.txt");

        _manager.ExportSaveGameToTextFile(false);
        string plain = File.ReadAllText(text);
        // The plain export is the Base64 of the binary save, so it decodes with the same byte
        // conversion and then needs OnAfterDeserialize before comparing.
        var exported = (SaveGame)SteamCloudReadWrite.ByteArrayToObject(Convert.FromBase64String(plain));
        exported.OnAfterDeserialize();
        AssertSameSession(save, exported);

        _manager.ExportSaveGameToTextFile(true);
        string compressed = File.ReadAllText(text);
        Assert.True(compressed.Length < plain.Length);
        // The compressed export decompresses to exactly the plain text.
        Assert.Equal(plain, SaveGameManager.DecompressString(compressed));

        _manager.ExportSaveGameToJson();
        // Import writes profile1JSON.osg, which the manager lists second, after profile1.osg.
        _manager.ImportJsonToSaveGame(Path.Combine(_saves, "profile1.json"));
        Assert.True(File.Exists(Path.Combine(_saves, "profile1JSON.osg")));
        AssertSameSession(save, _manager.GetAllSaveGamesWithPath()[1]);
    }

    [Fact]
    public void CloudSavesAreWrittenListedReadAndDeletedThroughSteam()
    {
        new GameObject("Steam").AddComponent<SteamManager>();
        // With a SteamManager the cloud is enabled but empty, and a missing file has timestamp 0.
        Assert.True(SteamCloudReadWrite.SteamCloudIsEnabled());
        Assert.False(SteamCloudReadWrite.CloudSavegameExists());
        Assert.Equal(0, SteamCloudReadWrite.GetSavegameTimestamp("profile1.osg"));

        SaveGame save = FullSave();
        // With Steam present, writing the profiles also stores both in the cloud.
        WriteProfiles(_manager, save, Save("Second"));
        Assert.True(SteamCloudReadWrite.CloudSavegameExists());
        AssertSameSession(save, SteamCloudReadWrite.ReadSteamSavegame("profile1.osg"));
        Assert.Equal(new[] { "Ada Lovelace", "Second" }, SteamCloudReadWrite.GetAllProfileSaveGames().Select(s => s.PlayerName));
        Assert.True(SteamCloudReadWrite.GetSavegameTimestamp("profile2.osg") > 0);
        Assert.Equal(new[] { "profile1.osg", "profile2.osg" }, SteamCloudReadWrite.GetAllFileInfosStoredInCloud().Keys.OrderBy(k => k));

        // DeleteSavegame takes the name without its extension; DeleteLastExistingProfile then
        // removes profile2, leaving no cloud save.
        SteamCloudReadWrite.DeleteSavegame("profile1");
        Assert.Null(SteamCloudReadWrite.ReadSteamSavegame("profile1.osg"));
        SteamCloudReadWrite.DeleteLastExistingProfile();
        Assert.False(SteamCloudReadWrite.CloudSavegameExists());

        // Copying the local profiles restores both cloud saves, and deleting all cloud files
        // leaves the two local files in place.
        _manager.CopyAllLocalProfilesToSteamCloud();
        Assert.Equal(new[] { "Ada Lovelace", "Second" }, SteamCloudReadWrite.GetAllProfileSaveGames().Select(s => s.PlayerName));
        SteamCloudReadWrite.DeleteAllCloudFiles();
        Assert.Empty(SteamCloudReadWrite.GetAllProfileSaveGames());
        Assert.Equal(2, _manager.GetAllSaveGamesWithPath().Count);
    }

    [Fact]
    public void TheStoryCountsAsCompletedByASaveByTheStoredFlagOrWithSteamByTheAchievement()
    {
        Assert.False(SaveGameManager.HasStoryCompletedOnce());
        SaveGame done = Save("Done", 1, 5);
        // A save counts as completing the story once its SessionStates hold the product's last
        // game state.
        done.SessionStates.Add(ProductManager.CurrentProduct.LastGameState, new StateInfo { IfElseOutcome = -1 });
        WriteProfiles(_manager, done);
        Assert.True(SaveGameManager.HasStoryCompletedOnce());

        _manager.DeleteLocalSaveGame("profile1");
        // Completion still counts after the file is deleted, so it is kept outside the profile
        // file.
        Assert.True(SaveGameManager.HasStoryCompletedOnce());

        Directory.CreateDirectory(HostSettings.SteamFolder);
        File.WriteAllText(Path.Combine(HostSettings.SteamFolder, "stats.json"), "{\"achievements\": {\"ACH_DAY5_COMPLETE\": false}}");
        // Once Steam is present the ACH_DAY5_COMPLETE achievement decides: false as stored in
        // stats.json, true after it is set.
        new GameObject("Steam").AddComponent<SteamManager>();
        Assert.False(SaveGameManager.HasStoryCompletedOnce());
        SteamUserStats.SetAchievement("ACH_DAY5_COMPLETE");
        Assert.True(SaveGameManager.HasStoryCompletedOnce());
    }

    [Theory]
    [InlineData(new[] { 3, 2, 0, 0, 0 }, 1)]
    [InlineData(new[] { 0, 4, 0, 0, 0 }, 0)]
    [InlineData(new[] { 1, 1, 1, 1, 1 }, 4)]
    public void TheLastFlowIndexIsTheLastDayMetWithoutAGap(int[] counts, int lastIndex)
    {
        // Counts are scanned from day 0 up to the first zero. [3, 2, 0, 0, 0] gives index 1, [0,
        // 4, 0, 0, 0] gives 0, and all ones give 4. The current day is always one more than the
        // index.
        var save = new SaveGame { DayConditionMetCounts = counts };
        Assert.Equal(lastIndex, save.GetLastFlowIndex());
        Assert.Equal(lastIndex + 1, save.GetCurrentDay());
    }

    [Fact]
    public void ACustomPortraitIsReadFromItsFileElseThePresetIsUsed()
    {
        var texture = new Texture2D(8, 8);
        texture.SetPixels(Enumerable.Repeat(Color.red, 64).ToArray());
        Directory.CreateDirectory(_saves);
        // An 8×8 red texture is stored under the unique custom-portrait path for profile 1.
        var save = new SaveGame { CustomPortaitFileName = SaveGameManager.GetCustomPortaitUniquePath(1) };
        TextureTools.SaveTextureToFile(texture, save.CustomPortaitFileName);

        Texture2D custom = SaveGameManager.GetPortrait(save).texture;
        Assert.Equal((8, 8, Color.red), (custom.width, custom.height, custom.GetPixel(3, 3)));
        // Removing the bevel at 0.75 returns a new texture. Its upper-right pixel (7, 7) is
        // transparent while (7, 5) stays red, and the source keeps its corner.
        Texture2D bookmark = TextureTools.RemoveBevelEdgeUpperRightRuntime(custom, 0.75f);
        Assert.Equal(0f, bookmark.GetPixel(7, 7).a);
        Assert.Equal(Color.red, bookmark.GetPixel(7, 5));
        Assert.Equal(Color.red, custom.GetPixel(7, 7));

        // Preset id 2 is used even though the custom file name is still set. With id -1 and an
        // empty file name there is no portrait.
        save.PlayerPortrait = 2;
        Assert.Same(UIProfilePortraitSelection.GetProfilePortraitById(2), SaveGameManager.GetPortrait(save));
        save.PlayerPortrait = -1;
        save.CustomPortaitFileName = "";
        Assert.Null(SaveGameManager.GetPortrait(save));
    }
}
