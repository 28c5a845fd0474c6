/*
 * Tests the two drag paths into the profiler scene: data chunks dropped onto the profile's drop
 * area, and profile entries dropped onto update slots. Each test starts from a fresh scene in
 * which a target person is unlocked and their profile is open. The tests check the overlays and
 * evaluation screens, the drag canvas contents, which sounds were logged and whether a chunk or a
 * slot state recorded the drop.
 */
using System.Linq;
using Orwell.Applications;
using Orwell.Documents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class DragAndDropTests : EngineTest
{
    private readonly ProfilerScene _scene;
    private readonly Person _target;

    /// <summary>
    /// xUnit builds a new instance per test, so every test gets its own scene and an already shown
    /// target profile.
    /// </summary>
    public DragAndDropTests()
    {
        _scene = new ProfilerScene();
        _target = _scene.AddPerson("CHAR_T", "Target", true);
        _scene.Profile.UnlockPersonInstant(_target);
        _scene.Profile.OpenProfile(_target);
    }

    /// <summary>
    /// The chunk carries one occupation update for the target, and the update id tells chunks
    /// apart.
    /// </summary>
    private ImageDataChunk ChunkForTarget(string id, long updateId)
    {
        return _scene.Chunk(id, Update(updateId, "CHAR_T", Person.BaseData.Occupation, "Agent"));
    }

    /// <summary>
    /// The calls follow a real drag's order: begin, then drop on the area, then end. Each call gets
    /// a fresh left-button pointer.
    /// </summary>
    private void DragOntoProfile(DataChunk chunk)
    {
        chunk.OnBeginDrag(ProfilerScene.Pointer());
        _scene.DropArea.OnDrop(ProfilerScene.Pointer());
        chunk.OnEndDrag(ProfilerScene.Pointer());
    }

    [Fact]
    public void AChunkDraggedOntoTheProfileIsHandedToItEvaluatedAndSubmitted()
    {
        ImageDataChunk chunk = ChunkForTarget("CHUNK_1", 41);

        // Starting the drag makes the chunk tool current. It puts one dragged copy on the drag
        // canvas and shows the upload screen behind the all-but-evaluation overlay.
        chunk.OnBeginDrag(ProfilerScene.Pointer());
        Assert.Same(_scene.DragChunks, DragTool.CurrentDragInstance);
        Assert.Equal(1, _scene.DragChunks._dragCanvas.transform.childCount);
        Assert.True(_scene.Evaluation._uploadDataChunkScreen.IsActive);
        Assert.True(_scene.GreyOut._overlayConntrollerAllButEvaluation.IsActive);

        // Ending the drag over the area plays the apply sound and switches to the transparent
        // profiler overlay.
        _scene.DropArea.OnDrop(ProfilerScene.Pointer());
        chunk.OnEndDrag(ProfilerScene.Pointer());
        Assert.True(ProfilerScene.Played("system_datachunk_apply"));
        Assert.True(_scene.GreyOut._overlayControllerProfilerTransparent.IsActive);

        // Submission happens within 3 s. After 4.5 s more, the screens and overlay are gone, the
        // canvas is empty and no drag is current.
        Assert.True(Engine.RunUntil(() => chunk.WasSubmitted, 3f));
        Engine.RunFor(4.5f);
        Assert.False(_scene.Evaluation._uploadDataChunkScreen.IsActive);
        Assert.False(_scene.GreyOut._overlayControllerProfilerTransparent.IsActive);
        Assert.Equal(0, _scene.DragChunks._dragCanvas.transform.childCount);
        Assert.Null(DragTool.CurrentDragInstance);
    }

    [Fact]
    public void AChunkDroppedDuringAnEvaluationIsIgnored()
    {
        ImageDataChunk first = ChunkForTarget("CHUNK_1", 41);
        ImageDataChunk second = ChunkForTarget("CHUNK_2", 42);
        // The second chunk is dropped 1 s after the first, while the first is still being
        // evaluated. Even after 10 s it is never submitted.
        DragOntoProfile(first);
        Engine.RunFor(1f);

        DragOntoProfile(second);
        Engine.RunFor(10f);
        Assert.True(first.WasSubmitted);
        Assert.False(second.WasSubmitted);
    }

    [Fact]
    public void AnAbortedDragHidesTheOverlaysSilently()
    {
        ImageDataChunk chunk = ChunkForTarget("CHUNK_1", 41);
        chunk.OnBeginDrag(ProfilerScene.Pointer());

        // Aborting hides the screen and overlay and empties the canvas without playing the apply
        // or vanish sound.
        DragTool.CurrentDragInstance.AbortDrag();
        Engine.Frame();
        Assert.False(_scene.Evaluation._uploadDataChunkScreen.IsActive);
        Assert.False(_scene.GreyOut._overlayConntrollerAllButEvaluation.IsActive);
        Assert.Equal(0, _scene.DragChunks._dragCanvas.transform.childCount);
        Assert.False(ProfilerScene.Played("system_datachunk_apply") || ProfilerScene.Played("system_datachunk_vanish"));
        Assert.False(chunk.WasSubmitted);
    }

    [Fact]
    public void AChunkOfAnotherPersonShowsTheWrongProfileScreenAndVanishes()
    {
        // The other person is neither the target nor unlocked. Dragging their chunk shows the
        // wrong-profile screen instead of the upload screen, and after the drop the chunk vanishes
        // unsubmitted.
        _scene.AddPerson("CHAR_O", "Other");
        ImageDataChunk chunk = _scene.Chunk("CHUNK_3", Update(43, "CHAR_O", Person.BaseData.Occupation, "Baker"));

        chunk.OnBeginDrag(ProfilerScene.Pointer());
        Assert.True(_scene.Evaluation._wrongProfileScreen.IsActive);
        Assert.False(_scene.Evaluation._uploadDataChunkScreen.IsActive);

        _scene.DropArea.OnDrop(ProfilerScene.Pointer());
        chunk.OnEndDrag(ProfilerScene.Pointer());
        Engine.RunFor(6f);
        Assert.True(ProfilerScene.Played("system_datachunk_vanish"));
        Assert.False(_scene.Evaluation._wrongProfileScreen.IsActive);
        Assert.False(chunk.WasSubmitted);
    }

    /// <summary>
    /// A null document parents the slot at the root. SetDocument is called only for a slot placed
    /// in a document, and only after a frame has let it start.
    /// </summary>
    private UpdateDrop Slot(string dropId, Document document = null)
    {
        UpdateDrop drop = null;
        Engine.Build(() =>
        {
            drop = Add<UpdateDrop>("slot", document?.transform);
            drop.gameObject.AddComponent<Image>();
            drop._dropId = dropId;
            drop._updateTextLabel = Add<TextMeshProUGUI>("text", drop.transform);
            drop._loadingAnimation = Add<DropSlotCircleAnimation>("circle", drop.transform);
            drop._loadingAnimation._image = drop._loadingAnimation.gameObject.AddComponent<Image>();
        });
        Engine.Frame();
        if (document != null) drop.SetDocument();
        return drop;
    }

    /// <summary>
    /// The flag passed on registration is true only for a non-zero update id. A state built with 0
    /// is therefore registered the other way, and the first slot test shows it being set when a
    /// non-matching entry lands.
    /// </summary>
    private static UpdateDropRepeatableState DropState(string dropId, long correctUpdate)
    {
        UpdateDropRepeatableState state = ScriptableObject.CreateInstance<UpdateDropRepeatableState>();
        state._dropId = dropId;
        state._correctUpdateProfile = correctUpdate;
        UpdateDrop.RegisterDropState(state, correctUpdate != 0);
        return state;
    }

    /// <summary>Drags the profile entry of the given text onto the slot.</summary>
    private void DropUpdate(UpdateDrop drop, string entry, float seconds = 4f)
    {
        // This searches inactive entries too. Single throws if no entry, or more than one, has the
        // given text.
        UpdateDragBox box = _scene.ProfilePresenter.GetComponentsInChildren<PersonDataEntry>(true)
            .Single(e => e._text.text == entry).GetComponentInChildren<UpdateDragBox>(true);
        box.OnBeginDrag(ProfilerScene.Pointer());
        Assert.True(_scene.GreyOut._overlayConntrollerAllButEvaluation.IsActive);
        drop.OnDrop(ProfilerScene.Pointer());
        box.OnEndDrag(ProfilerScene.Pointer());
        // The caller picks how long to wait for the verdict, 4 s by default.
        Engine.RunFor(seconds);
    }

    [Fact]
    public void AProfileEntryDraggedOntoASlotIsJudgedCorrectOrWrong()
    {
        // Both states share DROP_1. Update 51 is the correct one and 52 is not.
        UpdateDrop drop = Slot("DROP_1");
        UpdateDropRepeatableState correct = DropState("DROP_1", 51);
        UpdateDropRepeatableState wrong = DropState("DROP_1", 0);
        _scene.Profile.ApplyProfileUpdate(Update(51, "CHAR_T", Person.BaseData.Activities, "Lives in Rosewood"));
        _scene.Profile.ApplyProfileUpdate(Update(52, "CHAR_T", Person.BaseData.Activities, "Plays chess"));
        Engine.Frame();

        // Dropping the entry from update 52 sets the zero-id state, plays the error sound and
        // clears the overlay.
        DropUpdate(drop, "Plays chess");
        Assert.True(wrong.CorrectUpdateDropped);
        Assert.False(correct.CorrectUpdateDropped);
        Assert.True(ProfilerScene.Played("main_menu_error"));
        Assert.False(_scene.GreyOut._overlayConntrollerAllButEvaluation.IsActive);

        // Dropping the entry from update 51 sets the correct state and writes the entry's text
        // into the slot label.
        DropUpdate(drop, "Lives in Rosewood");
        Assert.True(correct.CorrectUpdateDropped);
        Assert.EndsWith("Rosewood", drop._updateTextLabel.text);
        Assert.True(ProfilerScene.Played("drop_slot_correct"));
    }

    [Fact]
    public void ASlotHiddenWhileItTakesADropLeavesLaterDropsTaken()
    {
        UpdateDrop drop = Slot("DROP_1");
        UpdateDropRepeatableState correct = DropState("DROP_1", 51);
        _scene.Profile.ApplyProfileUpdate(Update(51, "CHAR_T", Person.BaseData.Activities, "Lives in Rosewood"));
        Engine.Frame();

        // The slot is toggled off and on only 0.3 s into judging a drop, and a later drop is still
        // judged.
        DropUpdate(drop, "Lives in Rosewood", 0.3f);
        drop.gameObject.SetActive(false);
        drop.gameObject.SetActive(true);
        DropUpdate(drop, "Lives in Rosewood");
        Assert.True(correct.CorrectUpdateDropped);
    }

    [Fact]
    public void SlotsSharingAnIdKeepTheirStatesAndVisibilityWhenAnotherGoes()
    {
        Reader reader = null;
        Website page = null;
        Engine.Build(() =>
        {
            reader = Reader();
            page = WorldScene.Document<Website>("page");
            Add<ToolTip>("tooltip");
        });
        // Three slots share DROP_1. One sits inside the page shown in the Reader's content tab,
        // and two sit at the root.
        reader.WebsitePresenter._websiteParent.sizeDelta = new Vector2(1000f, 1000f);
        UpdateDrop shown = Slot("DROP_1", page), hidden = Slot("DROP_1"), gone = Slot("DROP_1");
        reader.Open();
        reader.WebsitePresenter.ShowDocument(page);
        reader.OpenTab(App.Tab.Content);
        Engine.Frame();
        Assert.True(UpdateDrop.IsAnyDropVisible());

        // Hiding one slot leaves the page slot counted as visible.
        hidden.gameObject.SetActive(false);
        Assert.True(UpdateDrop.IsAnyDropVisible());
        // After another slot is destroyed, a state registered later still reaches the visible
        // slot.
        Object.Destroy(gone.gameObject);
        Engine.Frame();
        UpdateDropRepeatableState correct = DropState("DROP_1", 51);
        Assert.Contains(correct, shown.CorrectDropStates);
    }
}
