/*
 * Plays a logo video on this object's RawImage and then fades in a static logo, given as an Image
 * or else a CanvasGroup, plus optional subtext. The RawImage stays hidden until the player reports
 * its first ready frame. After the video ends, it waits a second, fades out over 0.3 seconds and
 * is disabled. Each enable starts PlayAnimation, but the video, boot sound and hidden static logo
 * setup run only on the first pass, and later enables just repeat the fade-in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(RawImage))]
public class LogoAnimationPlayer : MonoBehaviour {

    public Image StaticLogo;
    public CanvasGroup StaticLogoCG;
    public Graphic AdditionalSubText;

    public WebGLMovieTexturePlayer AnimationWebGL;
    public Material ChromaKeyShader;

	private RawImage mRawImage;

	public static LogoAnimationPlayer Instance;

	private bool _wasPlayed;
    private VideoPlayer _vPlayer;

    private void Awake()
	{
		// The most recently awakened instance becomes the static Instance.
		Instance = this;
		mRawImage = GetComponent<RawImage>();

        _vPlayer = GetComponent<VideoPlayer>();
        _vPlayer.sendFrameReadyEvents = true;
        _vPlayer.frameReady += OnFrameReady;
        _vPlayer.loopPointReached += OnVideoReachedEnd;
    }

    private void OnVideoReachedEnd(VideoPlayer v)
    {
        StartCoroutine(FadeCanvasOut());
    }

    private IEnumerator FadeCanvasOut()
    {
        yield return new WaitForSeconds(1f);

        float duration = 0.3f;
        mRawImage.CrossFadeAlpha(0f, duration, true);
        yield return new WaitForSeconds(duration);

        Debug.Log("end of video reached");
        mRawImage.enabled = false;
    }

    private void OnFrameReady(VideoPlayer source, long frameIdx)
    {
        mRawImage.enabled = true;
        mRawImage.CrossFadeAlpha(1f,0,true);
        // Turning frame events off after the first frame means only that frame enables and reveals
        // the image.
        _vPlayer.sendFrameReadyEvents = false;
    }

    private void OnEnable()
	{
        StartCoroutine(PlayAnimation());
    }

    private void OnDisable()
    {
        if (StaticLogoCG != null)
        {
            StaticLogoCG.gameObject.SetActive(false);
        }
    }

    private IEnumerator PlayAnimation()
    {
		if (!_wasPlayed)
		{
            if (StaticLogo != null)
            {
                StaticLogo.gameObject.SetActive(true);
                StaticLogo.color = Color.clear;
            }
            else
            {
                // With no StaticLogo assigned, StaticLogoCG is used here and in FadeInStaticLogo,
                // so one of the two must be set.
                StaticLogoCG.gameObject.SetActive(true);
                StaticLogoCG.alpha = 0f;
            }

            if (AdditionalSubText != null)
            {
                AdditionalSubText.gameObject.SetActive(true);
                AdditionalSubText.color = Color.clear;
            }

            mRawImage.enabled = false;

            yield return new WaitForSeconds(0.5f);

            if (!EndOfGameAnimation.AnimationIsRunning)
            {
                AudioPlayer.PlaySoundForEvent(AudioEvent.MainMenuBoot, false, 1);
            }

            yield return new WaitForSeconds(0.25f);

			_vPlayer.Play();
			yield return new WaitForSeconds(2f);

			_wasPlayed = true;
		}

		StartCoroutine(FadeInStaticLogo());
	}

	private IEnumerator FadeInStaticLogo()
	{
		float i = 0f;
		float time = 4.0f;
		// Progress i grows by deltaTime/4 per frame, reaching 1 after about four seconds. Each
		// step lerps from the current value rather than the start, so the fade is front-loaded: at
		// i = 0.5, half of whatever distance remains is covered in that frame.
		float rate = 1.0f/time;
	
		while (i < 1f)
		{
			if (StaticLogo != null)
			{
				StaticLogo.color = Color.Lerp(StaticLogo.color, Color.white, (i));
			}
            else
            {
                StaticLogoCG.alpha = Mathf.Lerp(StaticLogoCG.alpha, 1f, i);
            }
            
            if (AdditionalSubText != null)
            {
                AdditionalSubText.color = Color.Lerp(AdditionalSubText.color, Color.white, (i));
            }

			i += Time.deltaTime * rate;
			yield return null;
		}
	}

	public void ShowLogo(bool show)
	{
		if (StaticLogo != null)
		{
			StaticLogo.enabled = show;
		}

        if (StaticLogoCG != null)
        {
            StaticLogoCG.gameObject.SetActive(show);
        }

		if(AdditionalSubText != null)
		{
			AdditionalSubText.enabled = show;
		}

		gameObject.SetActive(show);
	}
}
