/*
 * Tests the grey-out tool's overlays. Each area switches its own overlay on and off, a showing
 * with a duration hides itself when the duration ends, and a delayed showing starts late and can
 * be restarted. The tool is rebuilt for each test.
 */
using UnityEngine;
using Xunit;

public class GreyOutToolTests : EngineTest
{
    private GreyOutTool _tool;

    public GreyOutToolTests()
    {
        Engine.Build(() => _tool = SceneParts.GreyOut());
    }

    private OverlayController[] All()
    {
        // The list includes the transparent profiler overlay, which no area maps to directly.
        return new[] { _tool._overlayControllerEverything, _tool._overlayControllerEverythingButProfiler, _tool._overlayControllerProfiler,
            _tool._overlayControllerProfilerTransparent, _tool._overlayConntrollerAllButEvaluation };
    }

    private void AssertOnlyShown(OverlayController shown)
    {
        foreach (OverlayController overlay in All())
        {
            // An overlay must be active exactly when it is the expected one, and null means all
            // five are hidden.
            Assert.Equal(overlay == shown, overlay.IsActive);
        }
    }

    [Fact]
    public void EachAreaShowsAndHidesItsOwnOverlay()
    {
        // Areas and overlays are paired by index. GetInstance must return the tool built in the
        // constructor.
        GreyOutTool.Area[] areas = { GreyOutTool.Area.All, GreyOutTool.Area.AllButProfiler, GreyOutTool.Area.Profile, GreyOutTool.Area.AllButChunkEvaluation };
        OverlayController[] overlays = { _tool._overlayControllerEverything, _tool._overlayControllerEverythingButProfiler, _tool._overlayControllerProfiler, _tool._overlayConntrollerAllButEvaluation };
        for (int i = 0; i < areas.Length; i++)
        {
            GreyOutTool.GetInstance().ShowOverlay(areas[i], true);
            AssertOnlyShown(overlays[i]);
            GreyOutTool.GetInstance().ShowOverlay(areas[i], false);
            AssertOnlyShown(null);
        }

        // The third argument switches the Profile area to its transparent overlay.
        _tool.ShowOverlay(GreyOutTool.Area.Profile, true, true);
        AssertOnlyShown(_tool._overlayControllerProfilerTransparent);
    }

    [Fact]
    public void AnOverlayShownForADurationHidesItselfAfterItButTheChunkEvaluationAreaHasNoTimedShowing()
    {
        // Neither timed call for the chunk-evaluation area shows anything. Only the Everything
        // overlay is active at 0.9 s, and none is active at 1.1 s.
        _tool.ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, 1f);
        _tool.ShowOverlay(GreyOutTool.Area.AllButChunkEvaluation, 1f, 0f);
        _tool.ShowOverlay(GreyOutTool.Area.All, 1f);
        AssertOnlyShown(_tool._overlayControllerEverything);
        Engine.RunFor(0.9f);
        AssertOnlyShown(_tool._overlayControllerEverything);
        Engine.RunFor(0.2f);
        AssertOnlyShown(null);
    }

    [Fact]
    public void ADelayedOverlayUsesTheGreyProfileOverlayAndCanBeCutShort()
    {
        // With a 0.5 s delay the overlay is still hidden at 0.4 s and shown at 0.6 s.
        _tool.ShowOverlay(GreyOutTool.Area.Profile, 1f, 0.5f);
        Engine.RunFor(0.4f);
        AssertOnlyShown(null);
        Engine.RunFor(0.2f);
        AssertOnlyShown(_tool._overlayControllerProfiler);

        // Hiding and then showing again cancels the pending timed hide. The first hide would have
        // landed at 1.5 s, yet the overlay is still active at 2.1 s.
        _tool.ShowOverlay(GreyOutTool.Area.Profile, false);
        _tool.ShowOverlay(GreyOutTool.Area.Profile, true);
        Engine.RunFor(1.5f);
        Assert.True(_tool._overlayControllerProfiler.IsActive);
    }
}
