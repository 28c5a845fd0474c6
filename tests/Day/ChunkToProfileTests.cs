/*
 * Tests that a data chunk found through the day's flow updates a profile when it is dropped on it.
 * A ProfilerScene holds one unlocked and opened person, and a chunk object is initialized with the
 * same id as the flow's NewDataChunkState. The flow links that state to an UpdateProfileState,
 * which is followed by two bookmark states and by a second chunk state guarding a third bookmark.
 * The scene's controller is then replaced by one that runs this flow, and the test drags the chunk
 * onto the drop area and checks the profile data, the label, the evaluation count and the
 * bookmark.
 */
using Orwell.Applications;
using UnityEngine;
using Xunit;
using static FlowBuilder;

public class ChunkToProfileTests : EngineTest
{
    [Fact]
    public void AChunkUnlockedByTheFlowAndDroppedOnTheProfileUpdatesIt()
    {
        ProfilerScene scene = new ProfilerScene();
        Person target = scene.AddPerson("CHAR_T", "Target", true);
        scene.Profile.UnlockPersonInstant(target);
        scene.Profile.OpenProfile(target);

        ImageDataChunk chunk = new GameObject("CHUNK_1").AddComponent<ImageDataChunk>();
        chunk.Id = "CHUNK_1";
        // Initialize runs after the id is set, so the chunk can be matched to the state with that
        // id.
        chunk.Initialize();

        NewDataChunkState chunkState = State<NewDataChunkState>(1);
        UpdateProfileState update = State<UpdateProfileState>(2);
        chunkState._chunkId = "CHUNK_1";
        update._personId = "CHAR_T";
        update._field = Person.BaseData.Occupation;
        update._text = "Agent";
        update._parentChunkState = chunkState;
        // The update is linked both ways: it knows its parent chunk state, and that state lists it
        // among its updates.
        chunkState._profileUpdates.Add(update);
        Connect(chunkState, update);
        // two documents follow the submission at once; a third waits behind another chunk
        NewBookmarkState first = State<NewBookmarkState>(3), second = State<NewBookmarkState>(4), later = State<NewBookmarkState>(6);
        NewDataChunkState waiting = State<NewDataChunkState>(5);
        first._documentId = "page 1";
        second._documentId = "page 2";
        later._documentId = "page 3";
        Connect(update, first);
        Connect(first, second);
        Connect(update, waiting);
        Connect(waiting, later);

        // the scene's controller runs an empty flow: one running the day's flow takes its place
        Object.DestroyImmediate(FlowFSMController.GetInstance().gameObject);
        Engine.Build(() =>
        {
            new GameObject("Flow").AddComponent<FlowFSMController>()._flows.Add(Day(0, chunkState, update, first, second, waiting, later));
            SceneParts.Reader();
        });
        Engine.RunFor(2f);
        // Two seconds of flow bind the chunk to its state and mark it discovered, but the update
        // waits for the drop.
        Assert.Same(chunkState, chunk.ChunkState);
        Assert.True(chunk.WasDiscovered);
        Assert.False(update.WasExecuted);
        Assert.Empty(target.GetData(Person.BaseData.Occupation));

        // A full drag is simulated in order: begin on the chunk, drop on the area, end on the
        // chunk.
        chunk.OnBeginDrag(ProfilerScene.Pointer());
        scene.DropArea.OnDrop(ProfilerScene.Pointer());
        chunk.OnEndDrag(ProfilerScene.Pointer());
        Assert.True(Engine.RunUntil(() => update.WasExecuted, 5f));

        Assert.True(chunkState.ConditionsMet);
        Assert.Equal("Agent", target.GetData(Person.BaseData.Occupation)[0].Text);
        Assert.Equal("Agent", scene.ProfilePresenter._occupationLabel.text);
        // The evaluation's result label is expected to reach "2" once the update has run.
        Assert.True(Engine.RunUntil(() => scene.Evaluation._resultNumberLabel.text == "2", 5f));
        Assert.True(ApplicationManager.Reader.BookmarkPresenter.HasBookmark("page 2"));
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
