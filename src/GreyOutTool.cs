/*
 * Maps screen areas to overlay controllers and shows or hides them. Callers reach a single, lazily
 * found instance through GetInstance. Three overloads choose how an overlay is shown: an on/off
 * switch, a fixed duration, or a duration after a delay.
 */
using UnityEngine;

public class GreyOutTool : MonoBehaviour
{
    public enum Area
    {
        All,
        AllButProfiler,
        AllButChunkEvaluation,
        Profile
    }

    // get instance
    private static GreyOutTool Instance = null;   
    public static GreyOutTool GetInstance()
    {
        // Unity's bool conversion treats a destroyed instance as false, so a replaced tool is
        // found again by FindObjectOfType; if none exists, null is returned.
        if (!Instance)
        {
            Instance = GameObject.FindObjectOfType<GreyOutTool>();
        }
        return Instance;
    }

    [Header("Screen Overlays")]
    public OverlayController _overlayControllerEverything;
    public OverlayController _overlayControllerEverythingButProfiler;
    public OverlayController _overlayControllerProfiler;
    public OverlayController _overlayControllerProfilerTransparent;
    public OverlayController _overlayConntrollerAllButEvaluation;


    /// <summary>
    /// transparentInsteadOfGrey only matters for Profile, where it picks the transparent
    /// controller.
    /// </summary>
    public void ShowOverlay(Area area, bool b, bool transparentInsteadOfGrey = false)
    {
        switch (area)
        {
            case Area.All:
                _overlayControllerEverything.ShowOverlay(b);
                break;
            case Area.AllButProfiler:
                _overlayControllerEverythingButProfiler.ShowOverlay(b);
                break;
            case Area.AllButChunkEvaluation:
                _overlayConntrollerAllButEvaluation.ShowOverlay(b);
                break;
            case Area.Profile:
                if (transparentInsteadOfGrey)
                {
                    _overlayControllerProfilerTransparent.ShowOverlay(b);
                }
                else
                {
                    _overlayControllerProfiler.ShowOverlay(b);
                }
                break;
        }
    }

    /// <summary>
    /// A bool does not convert to float, so a bool argument picks the on/off overload and a number
    /// picks this timed one.
    /// </summary>
    public void ShowOverlay(Area area, float duration)
    {
        switch (area)
        {
            case Area.All:
                _overlayControllerEverything.ShowOverlayForDuration(duration);
                break;
            case Area.AllButProfiler:
                _overlayControllerEverythingButProfiler.ShowOverlayForDuration(duration);
                break;
            // The timed overloads always use the grey profile controller.
            case Area.Profile:
                _overlayControllerProfiler.ShowOverlayForDuration(duration);
                break;
        }
    }

    /// <summary>
    /// The arguments reach the controller in the same order, duration first and delay second.
    /// </summary>
    public void ShowOverlay(Area area, float duration, float afterSeconds)
    {
        switch (area)
        {
            case Area.All:
                _overlayControllerEverything.ShowOverlay(duration, afterSeconds);
                break;
            case Area.AllButProfiler:
                _overlayControllerEverythingButProfiler.ShowOverlay(duration, afterSeconds);
                break;
            case Area.Profile:
                _overlayControllerProfiler.ShowOverlay(duration, afterSeconds);
                break;
        }
    }
}
