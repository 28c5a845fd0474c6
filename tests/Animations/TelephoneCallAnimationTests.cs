/*
 * Tests a telephone call animation by running it in simulated time. A builder wires every part the
 * component needs under a new object, and the wave and end pieces go under the scene's inactive
 * prefab holder as templates. The test starts the animation coroutine and advances the clock in
 * steps. It checks which parts are active, how many waves have been recorded, the marker's alpha
 * and whether the scroll view scrolls horizontally. It then builds a second instance and restores
 * it without any animation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static FlowBuilder;
using static SceneParts;

public class TelephoneCallAnimationTests : EngineTest
{
    /// <summary>
    /// Everything is created inside Engine.Build. The marker and start piece sit under the content
    /// fitter, which sits under a 250×100 scroll view. The wave and end images are parented to the
    /// given prefab holder instead, so only copies placed under the content are counted as recorded
    /// pieces.
    /// </summary>
    private static TelephoneCallAnimation BuildCall(Transform prefabs)
    {
        TelephoneCallAnimation call = null;
        Engine.Build(() =>
        {
            call = new GameObject("Call").AddComponent<TelephoneCallAnimation>();
            Transform t = call.transform;
            call.Calling1 = Child("calling 1", t);
            call.Dots1 = Add<Image>("dots 1", t).gameObject;
            call.Dots2 = Child("dots 2", t);
            call.Dots3 = Child("dots 3", t);
            call.Calling2 = Child("calling 2", t);
            call.Dots4 = Child("dots 4", t);
            call.Dots5 = Child("dots 5", t);
            call.Dots6 = Child("dots 6", t);
            call.ConEstablished = Child("established", t);
            call.ScrollView = Add<ScrollRect>("scroll view", t);
            ((RectTransform)call.ScrollView.transform).sizeDelta = new Vector2(250f, 100f);
            call.ContentParent = Add<HorizontalContentFitter>("content", call.ScrollView.transform);
            call.Marker = Add<CanvasGroup>("marker", call.ContentParent.transform);
            call.FrequencyStartPiece = Add<Image>("start piece", call.ContentParent.transform).gameObject;
            call.FrequencyPieces = new[] { Add<Image>("wave", prefabs) };
            call.ConEnded = Add<Image>("ended", prefabs);
            call.FrequencyFadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        });
        return call;
    }

    private static int Waves(TelephoneCallAnimation call)
    {
        // This counts only images under the content, so the wave template under the prefab holder
        // never adds to the result.
        return call.ContentParent.GetComponentsInChildren<Image>().Count(i => i.name.Contains("wave"));
    }

    [Fact]
    public void ACallDialsInRecordsItsWaveformAndEndsOnTheHangUp()
    {
        AudioListener.pause = false;
        var scene = new DesktopScene(Day(0, State<TestState>(1)));
        TelephoneCallAnimation call = BuildCall(scene.Prefabs);
        // One frame lets the component start up, so the asserts see its initial state: the first
        // calling line and the start piece are hidden.
        Engine.Frame();
        Assert.False(call.Calling1.activeSelf);
        Assert.False(call.FrequencyStartPiece.activeSelf);

        bool connected = false;
        scene.Listener.StartCoroutine(call.LaunchAnimation(false, () => connected = true));
        // After 3.1 s the second calling line is shown while its dots are not yet.
        Engine.RunFor(3.1f);
        Assert.True(call.Calling2.activeSelf);
        Assert.False(call.Dots4.activeSelf);
        // By 6.1 s the connection callback has fired and the waveform has begun, but horizontal
        // scrolling is still off.
        Engine.RunFor(3f);
        Assert.True(call.FrequencyStartPiece.activeSelf);
        Assert.True(connected);
        Assert.False(call.ScrollView.horizontal);

        // Twenty more seconds in 0.05 s steps yield exactly two waves, with the marker fully
        // opaque.
        Engine.RunFor(17f, 0.05f);
        Assert.Equal(2, Waves(call));
        Assert.Equal(1f, call.Marker.alpha);

        // Ending re-enables horizontal scrolling within 120 s, and the marker stays a child of the
        // content.
        call.StopAndLaunchEndAnimations();
        Assert.True(Engine.RunUntil(() => call.ScrollView.horizontal, 120f, 0.05f));
        Assert.Same(call.ContentParent.transform, call.Marker.transform.parent);
        // Two seconds later the last content child is the end piece, the marker has faded to 0 and
        // no wave was added.
        Engine.RunFor(2f);
        Transform content = call.ContentParent.transform;
        Assert.StartsWith("ended", content.GetChild(content.childCount - 1).name);
        Assert.Equal(0f, call.Marker.alpha);
        Assert.Equal(2, Waves(call));

        // Restoring with a count of 3 lays out three waves at once. It shows the final dots and
        // the start piece and enables scrolling, with no exception logged throughout.
        TelephoneCallAnimation restored = BuildCall(scene.Prefabs);
        restored.CreatePiecesWithoutAnimation(3);
        Engine.Frame();
        Assert.True(restored.Dots6.activeSelf);
        Assert.True(restored.FrequencyStartPiece.activeSelf);
        Assert.Equal(3, Waves(restored));
        Assert.True(restored.ScrollView.horizontal);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }
}
