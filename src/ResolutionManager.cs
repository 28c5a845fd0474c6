/*
 * Keeps the UI canvas scaling suited to the screen shape and sets the window to the display's
 * native size. The static _initialized flag makes the first resize run once per application rather
 * than once per scene load. Update re-checks the aspect ratio every frame, so the canvas follows
 * window resizes.
 */
using System.Collections;
using UnityEngine;
using Orwell.Saving;
using UnityEngine.UI;

public class ResolutionManager : MonoBehaviour
{
	public CanvasScaler _canvasScaler;
	public CanvasScaler _canvasScalerAdditionalWebGL;

	public static ResolutionManager Instance;

	private RectTransform _transform;

	private static readonly float RATIO_16_DIVIDED_BY_9 = 16.0f / 9.0f;

    private static bool _initialized;

	void Awake()
	{
		Instance = this;

		_transform = _canvasScaler.transform as RectTransform;

		if (_canvasScalerAdditionalWebGL != null)
		{
			_canvasScalerAdditionalWebGL.gameObject.SetActive(false);
		}
	}

	void Start()
	{
		if (!_initialized)
		{
			SetMonitorIndex(0);
			_initialized = true;
		}

		AjustUIScalingToAspectRatio();
	}

    void Update()
    {
		AjustUIScalingToAspectRatio();
    }

	public void SwitchToFullscreen(bool fullscreen)
	{
		StartCoroutine(SwitchToFullscreenRoutine(fullscreen));
	}

	private IEnumerator SwitchToFullscreenRoutine(bool fullscreen)
	{
        Debug.LogError("SwitchToFullscreenRoutine: "+fullscreen);

		Screen.fullScreen = fullscreen;
		// Waiting a frame lets the fullscreen change take effect before SetMonitorIndex reads
		// Screen.fullScreen.
		yield return null;

		SetMonitorIndex(0);
	}

	// Zooms into the screen on 16:10 and 3:2 aspect ratio phones & tablets
	private void AjustUIScalingToAspectRatio()
	{
		if (IsWiderThan16To9())
		{
			// Wider than 16:9 matches height and narrower matches width: 2560x1080 (2.37) gives 1,
			// and 1920x1200 (1.6) gives 0.
			_canvasScaler.matchWidthOrHeight = 1f;
		}
		else
		{
			_canvasScaler.matchWidthOrHeight = 0f;
		}
	}

    // Resize resolution to system maximum size
    private static void SetMonitorIndex(int newMonitorIndex)
    {
        if (newMonitorIndex >= Display.displays.Length)
        {
            return;
        }

        Display display = Display.displays[newMonitorIndex];
        if (Screen.fullScreen)
        {
            int displayWidth = display.systemWidth;
            int displayHeight = display.systemHeight;

            Screen.SetResolution(displayWidth, displayHeight, Screen.fullScreen);
            Debug.Log("Running with resolution: " + displayWidth + " x " + displayHeight);
        }
        else if (Screen.width < 500 || Screen.height < 500)
        {
            int displayWidth = display.systemWidth;
            int displayHeight = display.systemHeight;

            Screen.SetResolution(displayWidth, displayHeight, Screen.fullScreen);
        }
    }

	private static bool IsWiderThan16To9()
	{
		return ((float)Screen.width / (float)Screen.height) > RATIO_16_DIVIDED_BY_9;
	}

	public float GetCurrentUIScaling()
	{
		return _transform.localScale.x;
	}
}
