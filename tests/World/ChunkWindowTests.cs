/*
 * Tests the window that hovering a data chunk opens: its header and colour, a column per person,
 * its conflict footers and its disable button. Setup imports the prefabs, the window tools and a
 * page, all within one build; Chunk then imports a one-chunk text into that page, unlocks it with
 * the given state and by default marks it discovered. Window finds the open window beneath the
 * tooltip, or null once it is gone.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Documents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class ChunkWindowTests : EngineTest
{
    ChunkInfoWindowTool _tool;
    Website _page;

    TextDataChunk Chunk(string id, NewDataChunkState state, bool discover = true)
    {
        TextMeshProUGUI text = null;
        // Each call adds another text to the same page, with the id embedded in its d tag.
        Engine.Build(() => text = WorldScene.ImportedText(_page, "A <d id='" + id + "'>clue</d>."));
        TextDataChunk chunk = text.GetComponent<TextDataChunk>();
        // The chunk is unlocked with its state before it is flagged as discovered.
        chunk.Unlock(state);
        if (discover)
            chunk.FlagChunkAsDiscovered();
        return chunk;
    }

    void Setup()
    {
        Engine.Build(() =>
        {
            WorldScene.ImportPrefabs();
            _tool = WorldScene.WindowTools();
            _page = WorldScene.Document<Website>("page");
            _page._reachableByBookmarks = true;
        });
    }

    ChunkWindow Window { get { return ToolTip.Instance.GetComponentInChildren<ChunkWindow>(); } }

    static string[] Texts(Transform t)
    {
        // Labels come in hierarchy order, so index 0 under the header and footer container is the
        // header.
        return t.GetComponentsInChildren<TextMeshProUGUI>().Select(l => l.text).ToArray();
    }

    [Fact]
    public void TheWindowShowsAColumnPerPersonWithTheUpdatesAndTheConflicts()
    {
        Setup();
        WorldScene.Person("CHAR_A", true, true, "Anna");
        WorldScene.Person("CHAR_B", false, false);
        NewDataChunkState state = ChunkState("c1",
            Update(11, "CHAR_B", Person.BaseData.Name, "Bob"),
            Update(12, "CHAR_A", Person.BaseData.Relationship, "Knows CHAR_B"),
            Update(13, "CHAR_B", Person.BaseData.Occupation, "Baker"));
        state._firstPersonInUpdates = "CHAR_A";
        // c2 is added twice below, once discovered and once not, giving one footer for the c2
        // chunk on the page and one for an unknown chunk.
        state._conflictingDataChunks.Add("c2");
        TextDataChunk chunk = Chunk("c1", state);
        Chunk("c2", ChunkState("c2"));
        Chunk("c2", ChunkState("c2"), false);

        _tool.GetComponent<ChunkInfoWindowToolPresenter>().CreateWindow(chunk);

        ChunkWindow window = Window;
        Assert.Equal("Conflicting profile update", Texts(window._headerAndFooterContainer.transform)[0]);
        Assert.Equal(new Color32(0xE9, 0x4F, 0x9B, 0xFF), (Color32)window._background.color);
        Transform[] columns = window._columnContainer.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "target person column", "side person column" }, columns.Select(c => c.name));
        // The relationship text names CHAR_B, which is shown here as Bob, the name its own update
        // supplies.
        Assert.Equal(new[] { "Anna", "Knows Bob" }, Texts(columns[0]));
        Assert.NotNull(columns[0].GetComponentInChildren<Image>());
        Assert.Equal(new[] { "Bob", "Create new profile", "Bob", "Baker" }, Texts(columns[1]));

        string[] footers = Texts(window._headerAndFooterContainer.transform);
        Assert.Contains("Disable", footers);
        Assert.Contains("Conflicts with a <link=c20>datachunk</link> in page.", footers);
        Assert.Contains("Conflicts with 1 unknown datachunk(s).", footers);

        // The disable button is the only button in the window; clicking it ignores the chunk, and
        // the window is gone after the next frame.
        window.GetComponentsInChildren<Button>().Single().onClick.Invoke();
        Assert.True(chunk.IsIgnored);
        Engine.Frame();
        Assert.Null(Window);
    }

    [Fact]
    public void TheColourSchemeFollowsThePrecedenceOfTheChunkStates()
    {
        Setup();
        WorldScene.Person("CHAR_A", true, true, "Anna");
        var presenter = _tool.GetComponent<ChunkInfoWindowToolPresenter>();
        NewDataChunkState state = ChunkState("c1", Update(1, "CHAR_A", Person.BaseData.Occupation, "Mayor"));
        TextDataChunk chunk = Chunk("c1", state);

        // Opens a window, reads its header and closes it, with a frame so the destroyed window is
        // gone before the next call.
        string Header()
        {
            presenter.CreateWindow(chunk);
            string header = Texts(Window._headerAndFooterContainer.transform)[0];
            presenter.DestroyWindow();
            Engine.Frame();
            return header;
        }

        Assert.Equal("Profile update", Header());
        // The flags are never cleared, so each step checks which state wins over those already
        // set: ignored gives Data disabled, invalid beats disabled, submitted beats invalid, more
        // precise data gives invalid again even after a submit, and expired beats all of them.
        chunk.IsIgnored = true;
        Assert.Equal("Data disabled", Header());
        chunk.InactiveDueToInsertingOtherConflictingChunk = true;
        Assert.Equal("Data invalid", Header());
        chunk.WasSubmitted = true;
        Assert.Equal("Data submitted", Header());
        chunk.AlreadyHasMorePreciseData = true;
        Assert.Equal("Data invalid", Header());
        chunk.HasExpired = true;
        Assert.Equal("Data expired", Header());
    }
}
