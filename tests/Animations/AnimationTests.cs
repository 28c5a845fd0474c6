/*
 * Drives the game's UI animation components over simulated time and checks what they visibly
 * change: a selectable's colour multiplier, rect sizes, rotation, active and enabled flags,
 * sprites, sound and alpha. Each test builds bare GameObjects, adds one component and advances
 * time with Engine.RunFor, Engine.RunUntil (asserted true when the condition is met within the
 * limit) or Engine.Frame before asserting.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimationTests : EngineTest
{
    [Fact]
    public void ChunkFlashRisesAfterItsIntervalFallsBackAndResetsWhenDisabled()
    {
        var box = new GameObject("Box");
        box.AddComponent<ChunkFlashAnimation>();
        var selectable = box.GetComponent<Selectable>();

        // The flash must pass 1.3 within 3.5 s, yet not before 3 s. Then, 4.2 s later, the
        // multiplier must be back at exactly 1.
        Assert.True(Engine.RunUntil(() => selectable.colors.colorMultiplier > 1.299f, 3.5f));
        Assert.True(Time.time >= 3f);
        Engine.RunFor(4.2f);
        Assert.Equal(1f, selectable.colors.colorMultiplier);

        // The next rise is awaited only past 1.1, so the box is deactivated mid-flash and the
        // reset to 1 is checked without running another frame.
        Assert.True(Engine.RunUntil(() => selectable.colors.colorMultiplier > 1.1f, 3.5f));
        box.SetActive(false);
        Assert.Equal(1f, selectable.colors.colorMultiplier);
    }

    [Fact]
    public void ChunkBoxGrowsToItsWidthThenShrinksAndHides()
    {
        var box = new GameObject("Box");
        box.AddComponent<Selectable>();
        var rect = (RectTransform)box.transform;
        rect.sizeDelta = new Vector2(80f, 20f);
        var animation = box.AddComponent<ChunkBoxDiscoveryAnimation>();

        // Growing starts from zero width at once; after 1.6 s the full 80 by 20 must be back and
        // the lerp flag off.
        animation.LaunchAnimation();
        Assert.Equal(0f, rect.sizeDelta.x);
        Engine.RunFor(1.6f);
        Assert.False(animation.PerformingWidthLerp);
        Assert.Equal(new Vector2(80f, 20f), rect.sizeDelta);

        // Passing true shrinks to zero width and deactivates the box; the second argument of the
        // last call restores the full size with no frame run.
        animation.LaunchAnimation(true);
        Engine.RunFor(1.6f);
        Assert.Equal(new Vector2(0f, 20f), rect.sizeDelta);
        Assert.False(box.activeSelf);

        animation.LaunchAnimation(false, true);
        Assert.Equal(new Vector2(80f, 20f), rect.sizeDelta);
    }

    [Fact]
    public void ImageOvershootsThenSettlesAndTheAnimationGoes()
    {
        var image = new GameObject("Image");
        image.AddComponent<Image>();
        var rect = (RectTransform)image.transform;
        var animation = image.AddComponent<ImageDiscoveryAnimation>();

        // The start size is set at once; within 0.5 s the width must overshoot to 115, then settle
        // at exactly 100 by 100 with the animation component gone.
        animation.LaunchAnimation(new Vector2(10f, 10f));
        Assert.Equal(new Vector2(10f, 10f), rect.sizeDelta);
        Assert.True(Engine.RunUntil(() => rect.sizeDelta.x >= 115f - 0.01f, 0.5f));
        Engine.RunFor(0.4f);
        Assert.Equal(new Vector2(100f, 100f), rect.sizeDelta);
        Assert.Null(image.GetComponent<ImageDiscoveryAnimation>());
    }

    [Fact]
    public void DropSlotCircleTurnsPerStepAndHidesAtTheEnd()
    {
        var slot = new GameObject("Slot");
        var circle = slot.AddComponent<DropSlotCircleAnimation>();
        circle._image = slot.AddComponent<Image>();
        circle._image.enabled = false;

        // StartCoroutine runs up to the first yield, so the image shows at once. At 1.2 s, two
        // whole 0.5 s steps in, the circle sits at 180 degrees; by 1.7 s, past the third step, it
        // is hidden.
        circle.StartCoroutine(circle.ShowRotationAnimationRoutine(3, 0.5f));
        Assert.True(circle._image.enabled);
        Engine.RunFor(1.2f);
        Assert.True(circle._image.enabled);
        Assert.Equal(180f, slot.transform.eulerAngles.z, 2);
        Engine.RunFor(0.5f);
        Assert.False(circle._image.enabled);
    }

    [Fact]
    public void EnableTargetTogglesItsTargetOffAndOn()
    {
        var target = new GameObject("Target");
        var toggler = new GameObject("Toggler").AddComponent<EnableTarget>();
        toggler._target = target;

        Engine.RunFor(1.1f);
        Assert.False(target.activeSelf);
        Engine.RunFor(1f);
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void SpriteSequenceShowsEachSpriteWithItsSoundAndEscapeCutsItShort()
    {
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var go = new GameObject("Sequence");
        go.transform.SetParent(canvas.transform);
        var sequence = go.AddComponent<SpriteSequence>();
        var image = go.GetComponent<Image>();
        var audio = go.GetComponent<AudioSource>();
        Sprite first = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        Sprite second = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        AudioClip beep = AudioClip.Create("beep", 44100, 1, 44100, false);
        sequence._sprites = new System.Collections.Generic.List<Sprite> { first, second };
        sequence._delaySecondsBeforeShowing = new System.Collections.Generic.List<float> { 0.5f, 1f };
        sequence._sounds = new System.Collections.Generic.List<AudioClip> { beep, null };
        sequence._fadeInSeconds = new System.Collections.Generic.List<float> { 0.4f };

        sequence.StartCoroutine(sequence.StartSequence());
        Assert.Equal(5000, canvas.sortingOrder);
        // At 0.6 s the first sprite is 0.1 s into its 0.4 s fade, so alpha near 0.25 falls in the
        // 0.1 to 0.5 range.
        Engine.RunFor(0.6f);
        Assert.Same(first, image.sprite);
        Assert.Equal(beep, audio.clip);
        Assert.True(audio.isPlaying);
        Assert.InRange(image.canvasRenderer.GetAlpha(), 0.1f, 0.5f);
        // The second sprite has no fade-in entry and is expected at full alpha; the image must
        // still show at 4.4 s and be hidden by 4.7 s.
        Engine.RunFor(1f);
        Assert.Same(second, image.sprite);
        Assert.Equal(1f, image.canvasRenderer.GetAlpha());
        Engine.RunFor(2.8f);
        Assert.True(image.enabled);
        Engine.RunFor(0.3f);
        Assert.False(image.enabled);

        // After one frame, Escape is pressed; half a second later the image must be hidden and
        // still hold the first sprite, so the second was never reached.
        sequence.StartCoroutine(sequence.StartSequence());
        Engine.Frame();
        Input.Press(KeyCode.Escape);
        Engine.Frame();
        Engine.RunFor(0.5f);
        Assert.Same(first, image.sprite);
        Assert.False(image.enabled);
    }
}
