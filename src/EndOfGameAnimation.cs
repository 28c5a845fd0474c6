using Orwell.Applications;
using Orwell.Saving;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the animation after the game was finished.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class EndOfGameAnimation : MonoBehaviour
{
    private static readonly Vector2 MASK_OFFSET = new Vector2(-440f, 400f);

    public OverlayController TransitionOverlay;
    public OverlayController TransparentOverlay;
    public GameObject ReaderWebsiteContent;
    public GameObject UIParent;
    public EventSystem _eventSystem;

    public Image BackgroundImage;
    public Color WebsiteBackgroundColor;
    public static bool AnimationIsRunning = false;

    public AudioClip StartMusic;
    public AudioClip BrokenLoop;
    public AudioClip EndMusic;

    public AnimationCurve ScalingCurve;
    public AnimationCurve BackgroundFadeCurve;

    public GameObject OrwellLogo;
    public GameObject OSLogo;
    public GameObject SALogo;
    public GameObject Credits;
    public GameObject OrwellLogoStatic;
    public Image BWBackgroundImage;

    public static bool EndSequenceDone = false;
    private static EndOfGameAnimation mInstance;
    private bool mCreditsSkipable = false;
    private List<string> _websiteInSequence;
    public RectTransform _scrollbarRect;
    
    private AudioSource mAudioSource;
    private Coroutine mCreditsCoroutine;
    private bool mCursorVisible = true;

    public static EndOfGameAnimation Instance()
    {
        if (mInstance == null) //Search for the instance
            mInstance = GameObject.FindObjectOfType<EndOfGameAnimation>();
        return mInstance;
    }
	
	// Use this for initialization
	void Start () 
	{
        mAudioSource = GetComponent<AudioSource>();
        if(mAudioSource == null)
        {
            Debug.LogError(this + ": Please attach an audio source.");
        }

        EndSequenceDone = false;
    }
	
	// Update is called once per frame
	void Update () 
	{
        if(InputManager.GetESCKeyDown())
        {
            SkipCreditAnimation();
        }
    }

    void SkipCreditAnimation()
    {
        //Skip
        if (mCreditsCoroutine != null && mCreditsSkipable)
        {
            mCreditsSkipable = false;
            StopCoroutine(mCreditsCoroutine);
            if(OSLogo.activeSelf)
            {
                Image image = OSLogo.GetComponent<Image>();
                StartCoroutine(FadeImage(image.color, Color.clear, image, 0.3f));
            }
            else if(SALogo.activeSelf)
            {
                Image image = SALogo.GetComponent<Image>();
                StartCoroutine(FadeImage(image.color, Color.clear, image, 0.3f));
            }
            else
            {
                CanvasGroup cg = Credits.AddComponent<CanvasGroup>();
                StartCoroutine(FadeCanvasGroup(1, 0, cg, 0.3f));
            }

            StartCoroutine(FadeBackgroundAndEnterMainMenu());
        }
    }

    IEnumerator FadeBackgroundAndEnterMainMenu()
    {
        mCreditsSkipable = false;
        StartCoroutine(FadeImage(Color.white, Color.clear, BWBackgroundImage, 1.75f, false));
        yield return StartCoroutine(FadeMusic(4f));
        AnimationIsRunning = false;
        _eventSystem.enabled = true;
        CursorController.GetInstance().ShowCursor(true);
        mCreditsCoroutine = null;
        Demiurge.GetInstance().EnterMainMenu();
    }

    [ContextMenu("LaunchCreditAnimation")]
    public void LaunchCreditAnimation()
    {
        if(mCreditsCoroutine!= null)
        {
            StopCoroutine(mCreditsCoroutine);
            OSLogo.SetActive(false);
            SALogo.SetActive(false);
            OrwellLogo.SetActive(false);
            BWBackgroundImage.gameObject.SetActive(false);
            mCreditsCoroutine = null;
        }
        mCreditsCoroutine = StartCoroutine(CreditAnimation());
    }

    public IEnumerator CreditAnimation()
    {
        SetVolume();
        Color clear = Color.white;
        clear.a = 0;

        StartCoroutine(PlaySound(EndMusic, 0, false));
        CursorController.GetInstance().ShowCursor(false);
        mCursorVisible = false;
        _eventSystem.enabled = false;
        TransitionOverlay.ShowOverlay(true, Color.black);
        while(mAudioSource.clip == BrokenLoop)
            yield return null;

        StartCoroutine(TransitionOverlay.ShowOverlayWithFade(0.01f, 3f, 5f, Color.black));
        yield return new WaitForSeconds(0.02f);
        UIParent.SetActive(false);
        yield return new WaitForSeconds(5f);
        OrwellLogo.SetActive(true);
        yield return new WaitForSeconds(6.5f);

        OrwellLogo.SetActive(false);
        OrwellLogoStatic.SetActive(true);
        StartCoroutine(FadeImage(Color.white, clear, OrwellLogoStatic.GetComponent<Image>(), 0.3f));
        mCreditsSkipable = true;
        yield return new WaitForSeconds(0.5f);

        BWBackgroundImage.gameObject.SetActive(true);
        StartCoroutine(FadeImage(clear, Color.white, BWBackgroundImage, 1.75f, true));
        yield return new WaitForSeconds(1.7f);

        OSLogo.SetActive(true);
        StartCoroutine(FadeImage(clear, Color.white, OSLogo.GetComponent<Image>(), 0.3f));
        yield return new WaitForSeconds(6f);

        StartCoroutine(FadeImage(Color.white, clear, OSLogo.GetComponent<Image>(), 0.3f));
        yield return new WaitForSeconds(0.72f);

        SALogo.SetActive(true);
        StartCoroutine(FadeImage(clear, Color.white, SALogo.GetComponent<Image>(), 0.3f));
        yield return new WaitForSeconds(3f);

        Credits.SetActive(true);
        StartCoroutine(MoveCredits(39));
        yield return new WaitForSeconds(2.7f);
        StartCoroutine(FadeImage(Color.white, clear, SALogo.GetComponent<Image>(), 0.3f));
        Transform lastCreditsObject = Credits.transform.GetChild(0);
        while(lastCreditsObject.transform.position.y <= Screen.height)
        {
            yield return null;
        }
        yield return new WaitForSeconds(3f);

        StartCoroutine(FadeBackgroundAndEnterMainMenu());
    }

    IEnumerator MoveCredits(float speed)
    {
        Credits.transform.position = new Vector3(Credits.transform.position.x, Credits.transform.position.y - Screen.height, 0);
        while(true)
        {
            Credits.transform.Translate((Vector3.up * speed) * Time.deltaTime);
            yield return null;
        }
    }

    public void OnApplicationFocus(bool focus)
    {
#if !UNITY_EDITOR //Hides the cursor again when re-entering the application, due to a problem happening when alt+tabbing
        if (focus && !mCursorVisible)
            CursorController.GetInstance().ShowCursor(false);
#endif
    }

    private IEnumerator FadeImage(Color startColor, Color targetColor, Image image,float time, bool useBGCurve = false)
    {
        float i = 0;
        float rate = 1 / time;
        while (i < 1)
        {
            if(useBGCurve)
                image.color = Color.Lerp(startColor, targetColor, BackgroundFadeCurve.Evaluate(i));
            else
                image.color = Color.Lerp(startColor, targetColor, i);
            i += rate * Time.deltaTime;
            yield return null;
        }
        image.color = targetColor;

        if(targetColor.a == 0)
        {
            image.gameObject.SetActive(false);
        }
    }

    private IEnumerator FadeCanvasGroup(float startValue, float targetValue, CanvasGroup cg, float time)
    {
        float i = 0;
        float rate = 1 / time;
        while (i < 1)
        {
            cg.alpha = Mathf.Lerp(startValue, targetValue, i);
            i += rate * Time.deltaTime;
            yield return null;
        }

        cg.alpha = targetValue;
    }

    public void LaunchEndGameAnimation()
    {
        OnBeforEndGameAnimation();
        StartCoroutine(EndGameAnimation());
    }

    void OnBeforEndGameAnimation()
    {
        SetVolume();
        AtmoController.GetInstance().PlayMusicPiece(AtmoController.MusicPiece.StopCurrentAtmo);
        ApplicationManager.GetInstance().OpenApplication(App.AppType.Reader, App.Tab.Content);
        ApplicationManager.GetInstance().OpenApplication(App.AppType.Profile, App.Tab.Content);

        ApplicationManager.Reader.HideAppNotificationIcon();
        ApplicationManager.Reader.HideTabNotificationIcon();
        ApplicationManager.Listener.HideAppNotificationIcon();
        ApplicationManager.Listener.HideTabNotificationIcon();
        ApplicationManager.Insider.HideAppNotificationIcon();
        ApplicationManager.Insider.HideTabNotificationIcon();

        _eventSystem.enabled = false;

        ApplicationManager.Reader.OpenTab(App.Tab.Content);
    }    

    IEnumerator EndGameAnimation()
    {
        AnimationIsRunning = true;
        Vector3 oldContentPosition = ReaderWebsiteContent.transform.localPosition;
        
        Image overlayImage = TransparentOverlay.GetComponentInChildren<Image>(true);
        overlayImage.color = Color.clear;
        TransparentOverlay.ShowOverlay(true);
        CursorController.GetInstance().ShowCursor(false);
        mCursorVisible = false;

        AtmoController.GetInstance().FadeAllMusic(false);
        StartCoroutine(PlaySound(StartMusic, 2, false));
        StartCoroutine(PlaySound(BrokenLoop, 43.391f, true));

        StartCoroutine(TransitionOverlay.ShowOverlayWithFade(0.01f, 5f, 4f, Color.black));
        yield return new WaitForSeconds(0.01f);

        ApplicationManager.DataChunkEvaluationTool.HideAllOverlays();
        ApplicationManager.DataChunkEvaluationTool.HideDropAreaOverlay();

        //Hide the app icons
        ApplicationManager.Listener.RemoveFromUI();
        ApplicationManager.Insider.RemoveFromUI();        

        StartCoroutine(OpenWebsiteFromSequence(0, 4.5f));
        ApplicationManager.DateTool.IncreaseDayIndex();

        Transform defaultContentParent = ReaderWebsiteContent.transform.parent;
        ReaderWebsiteContent.transform.SetParent(UIParent.transform.parent);
        ReaderWebsiteContent.transform.SetAsFirstSibling();
        RectTransform contentRectT = ReaderWebsiteContent.GetComponent<RectTransform>();
        Vector2 origPos = contentRectT.anchoredPosition;
        contentRectT.SetPivot(new Vector2(0.5f, 0.5f));
        
		//Start content scaling
        Vector3 offset = new Vector2(600f, 100f);
        ReaderWebsiteContent.transform.localPosition = Vector3.zero + offset;
        ReaderWebsiteContent.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
		UIParent.SetActive(false);
        Sprite bgSprite = BackgroundImage.sprite;
        float colorAlpha = BackgroundImage.color.a;
        BackgroundImage.sprite = null;
        WebsiteBackgroundColor.a = 1;
        BackgroundImage.color = WebsiteBackgroundColor;

        yield return new WaitForSeconds(5f);
        Coroutine movementRoutine = null;
        for (int i = 0; i < 3; i++)
        {
            if (movementRoutine != null)
                StopCoroutine(movementRoutine);
            ReaderWebsiteContent.transform.localPosition = Vector3.zero + offset;
            movementRoutine = StartCoroutine(MoveContent());
            yield return new WaitForSeconds(8 + 0.75f * i);

            StartCoroutine(TransitionOverlay.ShowOverlayWithFade(1f, 0.5f, 1f, Color.black));
            yield return new WaitForSeconds(1);
            StartCoroutine(OpenWebsiteFromSequence(i+1));
            ApplicationManager.DateTool.IncreaseDayIndex();
        }
        StopCoroutine(movementRoutine);
        
        BackgroundImage.sprite = bgSprite;
        BackgroundImage.color = new Color(1, 1, 1, colorAlpha);
        ReaderWebsiteContent.transform.localScale = Vector3.one;
        contentRectT.SetPivot(new Vector2(0.0f, 1f));
        contentRectT.anchoredPosition = origPos;
        ReaderWebsiteContent.transform.SetParent(defaultContentParent);
        ReaderWebsiteContent.transform.localPosition = oldContentPosition;

        if (ReaderWebsiteContent.transform.childCount > 0) //Set rect back to origin
        {
            ReaderWebsiteContent.transform.GetChild(0).GetComponent<RectTransform>().localPosition = Vector2.zero;
        }

        //Unzoom and move to center.
        Vector3 defaultUIParentPosition = UIParent.transform.position;
        UIParent.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

        offset = new Vector3(Screen.width * -1, Screen.height * 0.2f, 0);
        UIParent.transform.position += offset;
        BackgroundImage.rectTransform.SetPivot(new Vector2(1f, 0.5f));
        BackgroundImage.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        UIParent.SetActive(true);
        yield return new WaitForSeconds(3f);
        ApplicationManager.Reader.OpenTab(App.Tab.Content);
        StartCoroutine(ScaleAndMoveRect(UIParent.transform, Vector3.one, defaultUIParentPosition, 10f));
        yield return StartCoroutine(ScaleAndMoveRect(BackgroundImage.transform, Vector3.one, BackgroundImage.transform.position, 10f));
        BackgroundImage.rectTransform.SetPivot(Vector2.zero);

        TransparentOverlay.ShowOverlay(false);
        overlayImage.color = Color.white;
        CursorController.GetInstance().ShowCursor(true);
        mCursorVisible = true;

        _eventSystem.enabled = true;
        EndSequenceDone = true;
    }

    IEnumerator OpenWebsiteFromSequence(int imageIndex, float delaySeconds = -1)
    {
        if(delaySeconds > 0)
			yield return new WaitForSeconds(delaySeconds);
        ApplicationManager.GetInstance().OpenApplication(App.AppType.Reader);
        if (_websiteInSequence != null && _websiteInSequence.Count > imageIndex)
        {
            ApplicationManager.Reader.OpenDocument(_websiteInSequence[imageIndex], true);
            ApplicationManager.Reader.ClearHistory();
        }
        else
        {
            Debug.LogError(this + " Can't open the next ending document.");
        }
        if(ReaderWebsiteContent.transform.childCount > 0)
        {
            ReaderWebsiteContent.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition += MASK_OFFSET;
        }
        else
        {
            Debug.LogError(this + " couldn't set position delta for there is no website opened");
        }
    }

    IEnumerator MoveContent()
    {
        Vector2 direction = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
        ReaderWebsiteContent.transform.Translate(direction * -100);
        while (true)
        {
            ReaderWebsiteContent.transform.Translate(direction * 0.2f);
            yield return null;
        }
    }

    IEnumerator ScaleAndMoveRect(Transform transform, Vector3 targetScale, Vector3 targetPosition, float time, bool localPos = false)
    {
        float i = 0;
        float rate = 1 / time;

        Vector3 startPos = Vector3.zero;
        if(localPos)
        {
            startPos = transform.localPosition;
        }
        else
        {
            startPos = transform.position;
        }
        Vector3 startScale = transform.localScale;
        
        while (i < 1)
        {
            if (localPos)
            {
                transform.localPosition = Vector3.Lerp(startPos, targetPosition, ScalingCurve.Evaluate(i));
            }
            else
            {
                transform.position = Vector3.Lerp(startPos, targetPosition, ScalingCurve.Evaluate(i));
            }
            transform.localScale = Vector3.Lerp(startScale, targetScale, ScalingCurve.Evaluate(i));
            i += Time.deltaTime * rate;
            yield return null;
        }
        transform.position = targetPosition;
        transform.localScale = targetScale;
    }

    //Plays sound and makes sure, that it's the only one who's running.
    IEnumerator PlaySound(AudioClip clip, float delay, bool loop)
    {
        if (mAudioSource.loop && mAudioSource.isPlaying)
        {
            mAudioSource.loop = false;
            while (mAudioSource.isPlaying)
                yield return null;
        }
        yield return new WaitForSeconds(delay);
        mAudioSource.volume = AtmoController._currentVolumeSetting;
        mAudioSource.clip = clip;
        mAudioSource.loop = loop;
        yield return null;
        mAudioSource.Play();
    }

    IEnumerator FadeMusic(float time)
    {
        float i = 0;
        float rate = 1 / time;
        float startVolume = mAudioSource.volume;

        while (i < 1)
        {
            mAudioSource.volume = Mathf.Lerp(startVolume, 0, i);
            i += rate * Time.deltaTime;
            yield return null;
        }
        mAudioSource.volume = 0f;
    }

    public void AddWebsiteToSequence(string website)
    {
        if (_websiteInSequence == null)
            _websiteInSequence = new List<string>();
        _websiteInSequence.Add(website);
    }

    void SetVolume()
    {
        mAudioSource.volume = SettingsHandler.GetSavedMusicVolume();
        if (mAudioSource.volume < 0.3f)
            mAudioSource.volume = 0.3f;
    }
}
