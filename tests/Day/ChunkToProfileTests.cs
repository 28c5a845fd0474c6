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
        chunk.Initialize();

        NewDataChunkState chunkState = State<NewDataChunkState>(1);
        UpdateProfileState update = State<UpdateProfileState>(2);
        chunkState._chunkId = "CHUNK_1";
        update._personId = "CHAR_T";
        update._field = Person.BaseData.Occupation;
        update._text = "Agent";
        update._parentChunkState = chunkState;
        chunkState._profileUpdates.Add(update);
        Connect(chunkState, update);

        // the scene's controller runs an empty flow: one running the day's flow takes its place
        Object.DestroyImmediate(FlowFSMController.GetInstance().gameObject);
        Engine.Build(() => new GameObject("Flow").AddComponent<FlowFSMController>()._flows.Add(Day(0, chunkState, update)));
        Engine.RunFor(2f);
        Assert.Same(chunkState, chunk.ChunkState);
        Assert.True(chunk.WasDiscovered);
        Assert.False(update.WasExecuted);
        Assert.Empty(target.GetData(Person.BaseData.Occupation));

        chunk.OnBeginDrag(ProfilerScene.Pointer());
        scene.DropArea.OnDrop(ProfilerScene.Pointer());
        chunk.OnEndDrag(ProfilerScene.Pointer());
        Assert.True(Engine.RunUntil(() => update.WasExecuted, 5f));

        Assert.True(chunkState.ConditionsMet);
        Assert.Equal("Agent", target.GetData(Person.BaseData.Occupation)[0].Text);
        Assert.Equal("Agent", scene.ProfilePresenter._occupationLabel.text);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
