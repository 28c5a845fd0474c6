/*
 * Plays a phone-call sequence in a horizontally scrolling strip. LaunchAnimation reveals the
 * dialling labels one by one with sounds, then starts a marker moving right and, after 5 s,
 * appends a random frequency piece every 10.75 s. Once the strip is wider than the scroll view,
 * the marker stops and the content scrolls left instead. StopAndLaunchEndAnimations ends both
 * loops, scrolls until the last frequency piece reaches the marker and appends the closing pieces,
 * while CreatePiecesWithoutAnimation builds the finished strip at once. The coroutines share the
 * mObjectMoving, mAddingPieces and mContentMoving flags and run on ApplicationManager.Listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Orwell.Applications;
using System.Collections;
using System.Collections.Generic;

public class TelephoneCallAnimation : MonoBehaviour
{
    public GameObject Calling1;
    public GameObject Dots1;
    public GameObject Dots2;
    public GameObject Dots3;
    public GameObject Calling2;
    public GameObject Dots4;
    public GameObject Dots5;
    public GameObject Dots6;
    public GameObject ConEstablished;
    public GameObject FrequencyStartPiece;

    public HorizontalContentFitter ContentParent;
    public ScrollRect ScrollView;
    
    public Image[] FrequencyPieces;
    public Image ConEnded;

    public CanvasGroup Marker;

    public AnimationCurve FrequencyFadeCurve;

    private bool mObjectMoving = false;
    private bool mAddingPieces = false;
    private bool mContentMoving = false;
    /// <summary>
    /// Set by CreatePiecesWithoutAnimation; if that runs before Start, Start leaves the labels
    /// visible instead of hiding them.
    /// </summary>
    private bool mNoAnimationWillOccur = false;

    private Coroutine mMovementCoroutine;

    /// <summary>
    /// Guards LaunchAnimation so it runs once per component; it is not reset.
    /// </summary>
    private bool _animationStarted = false;
    private static readonly float NORMAL_WAIT_TIME = 0.6f;
    /// <summary>
    /// The speed passed to Translate, per second, for both the marker and the scrolling content.
    /// </summary>
    private static readonly float MOVEMENT_SPEED = 18.0f;

    private void Start()
    {
        if (!mNoAnimationWillOccur)
        {
            Calling1.SetActive(false);
            Dots1.SetActive(false);
            Dots2.SetActive(false);
            Dots3.SetActive(false);
            Calling2.SetActive(false);
            Dots4.SetActive(false);
            Dots5.SetActive(false);
            Dots6.SetActive(false);
            ConEstablished.SetActive(false);
            FrequencyStartPiece.SetActive(false);
        }

        Marker.alpha = 0.0f;
    }

    public IEnumerator LaunchAnimation(bool skipConnectionAnimation, UnityAction callback = null)
    {
        if (_animationStarted)
            yield break;

        _animationStarted = true;
        // Manual scrolling stays off until the content has been moved to its end.
        ScrollView.horizontal = false;
        
        if (!skipConnectionAnimation)
        {
            AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerCallDialIn, false, 1);
        }
        // Without skipping there are ten 0.6 s waits, so the frequency start piece appears 6 s
        // after launch; with skipping, every label appears in the same frame.
        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Calling1.SetActive(true);

        if (!skipConnectionAnimation)
        {
            AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerCallBeep, false, 1);
        }
        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots1.SetActive(true);

        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots2.SetActive(true);

        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots3.SetActive(true);

        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Calling2.SetActive(true);

        if (!skipConnectionAnimation)
        {
             AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerCallBeep, false, 1);
        }
        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots4.SetActive(true);

        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots5.SetActive(true);

        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        Dots6.SetActive(true);
        
        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        ConEstablished.SetActive(true);

        if (!skipConnectionAnimation)
        {
            AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerCallPickup, false, 1);
        }
        if (!skipConnectionAnimation) { yield return new WaitForSeconds(NORMAL_WAIT_TIME); }
        FrequencyStartPiece.SetActive(true);

       
        // These coroutines run on ApplicationManager.Listener, so disabling this object does not
        // stop them, and mMovementCoroutine must be stopped through that same owner.
        ApplicationManager.Listener.StartCoroutine(FadePiece(FrequencyStartPiece.GetComponent<Image>(), 2));
        ApplicationManager.Listener.StartCoroutine(FadeMarker(1.0f, 1.0f));
        mMovementCoroutine = ApplicationManager.Listener.StartCoroutine(StartObjectMovement(Marker.transform, Vector3.right, 1.0f));

        ApplicationManager.Listener.StartCoroutine(StartAddingRandomFrequencyPieces());

        // The callback runs as soon as the loops are started, not when they end.
        if (callback != null) { callback(); }
    }

    private IEnumerator StartObjectMovement(Transform objectT, Vector3 direction, float delay)
    {
        yield return new WaitForSeconds(delay);

        // start movement loop
        mObjectMoving = true;
        // The marker and the content movement share this flag, so clearing it ends whichever loop
        // is running on its next frame.
        while (mObjectMoving)
        {
            objectT.Translate(direction * MOVEMENT_SPEED * Time.deltaTime);
            yield return null;
        }
    }

    private IEnumerator StartAddingRandomFrequencyPieces()
    {
        // Pieces start 5 s after the start piece and then come every 10.75 s until mAddingPieces
        // is cleared; the flag is checked only after each wait.
        yield return new WaitForSeconds(5.0f);

        mAddingPieces = true;
        bool firstPiece = true;

        while (mAddingPieces)
        {
            // Only the first random piece sits 7 units lower than the piece before it; later ones
            // keep that row.
            Image newPiece = AddPieceToContent(FrequencyPieces[Random.Range(0, FrequencyPieces.Length)], firstPiece ? -7.0f : 0.0f);
            firstPiece = false;
            ApplicationManager.Listener.StartCoroutine(FadePiece(newPiece, 1.0f));

            if (!mContentMoving)
            {
                // Once the strip is wider than the view, the marker stops and the content scrolls
                // left; mContentMoving keeps this switch to a single time.
                RectTransform contentRect = ContentParent.GetRectTransform();

                // Check if content is longer than scroll view
                if (contentRect.sizeDelta.x > ScrollView.GetComponent<RectTransform>().sizeDelta.x)
                {
                    // stop old movement
                    mObjectMoving = false;
                    ApplicationManager.Listener.StopCoroutine(mMovementCoroutine);
                    mMovementCoroutine = null;
   
                    // start new movement
                    ApplicationManager.Listener.StartCoroutine(StartObjectMovement(ContentParent.transform, Vector3.left, 0.0f));
                    mContentMoving = true;
                }
            }

            yield return new WaitForSeconds(10.75f);
        }
    }
    
    private Image AddPieceToContent(Image piece, float yOffset)
    {
        // ContentParent must have at least one child. The new piece goes right after the last one:
        // a last child at x 300 with width 120 puts it at x 420, with y offset from that child's
        // y.
        RectTransform lastPiece = ContentParent.transform.GetChild(ContentParent.transform.childCount - 1).GetComponent<RectTransform>();
        Image newPiece = Instantiate(piece.gameObject, ContentParent.transform).GetComponent<Image>();
        newPiece.transform.localScale = Vector3.one;
        newPiece.transform.SetAsLastSibling();
        Vector2 v = new Vector2(lastPiece.anchoredPosition.x + lastPiece.sizeDelta.x, lastPiece.anchoredPosition.y + yOffset);
        newPiece.rectTransform.anchoredPosition = v;
        newPiece.gameObject.SetActive(true);

        // Resizing here keeps the width check in StartAddingRandomFrequencyPieces in step with the
        // added pieces.
        ContentParent.UpdateSize();

        return newPiece;
    }
    
    public void StopAndLaunchEndAnimations()
    {
        // Clearing the flags ends the movement and adding loops at their next check; a pending
        // 10.75 s wait still runs out first.
        mObjectMoving = false;
        mAddingPieces = false;
        ApplicationManager.Listener.StartCoroutine(MoveContentToEnd());
    }

    public void CreatePiecesWithoutAnimation(int piecesAmount)
    {
        Calling1.SetActive(true);
        Dots1.SetActive(true);
        Dots2.SetActive(true);
        Dots3.SetActive(true);
        Calling2.SetActive(true);
        Dots4.SetActive(true);
        Dots5.SetActive(true);
        Dots6.SetActive(true);
        ConEstablished.SetActive(true);
        FrequencyStartPiece.SetActive(true);

        bool firstPiece = true;
        for (int i = 0; i < piecesAmount; i++)
        {
            Image newPiece = AddPieceToContent(FrequencyPieces[Random.Range(0, FrequencyPieces.Length)], firstPiece ? -7.0f : 0.0f);
            firstPiece = false;
        }

        // These are the same closing pieces as in AddEndOfConnectionPieces, with no waits and no
        // sound.
        AddPieceToContent(Dots1.GetComponent<Image>(), 6.0f);
        AddPieceToContent(Dots1.GetComponent<Image>(), 0.0f);
        AddPieceToContent(Dots1.GetComponent<Image>(), 0.0f);
        AddPieceToContent(ConEnded, 0.0f);

        MoveContentToEndInstant();

        mNoAnimationWillOccur = true;
    }

    private IEnumerator MoveContentToEnd()
    {
        RectTransform contentRect = ContentParent.GetRectTransform();
        RectTransform markerRect = Marker.GetComponent<RectTransform>();

        // move marker out of content
        Transform oldParent = Marker.transform.parent;
        // Reparenting keeps the marker still while the content moves and puts both positions in
        // the same parent space for the comparison below.
        Marker.transform.SetParent(ContentParent.transform.parent);

        float pos = GetXOfLastFrequencyPiece();
        
        // The content moves left until the right edge of its last frequency piece is left of the
        // marker.
        while (contentRect.anchoredPosition.x + pos >= markerRect.anchoredPosition.x)
        {
            ContentParent.transform.Translate(Vector3.left * MOVEMENT_SPEED * Time.deltaTime);
            yield return null;
        }

        Marker.transform.SetParent(oldParent);

        ApplicationManager.Listener.StartCoroutine(FadeMarker(0.0f, 2.0f));
        yield return new WaitForSeconds(0.5f);
        // The closing pieces start half a second after the marker begins its 2 s fade-out.
        ApplicationManager.Listener.StartCoroutine(AddEndOfConnectionPieces());
        ScrollView.horizontal = true;
    }

    private void MoveContentToEndInstant()
    {
        RectTransform contentRect = ContentParent.GetRectTransform();

        // move marker out of content
        Transform oldParent = Marker.transform.parent;
        Marker.transform.SetParent(ContentParent.transform.parent);

        // Sets the content's x to 1800 minus its width; for example, a width of 3000 gives -1200.
        contentRect.localPosition = new Vector2(-contentRect.sizeDelta.x + 1800, contentRect.localPosition.y);

        Marker.transform.SetParent(oldParent);
        ScrollView.horizontal = true;
    }

    private IEnumerator AddEndOfConnectionPieces()
    {
        // Add connection closed audio piece
        AddPieceToContent(Dots1.GetComponent<Image>(), 6.0f);
        yield return new WaitForSeconds(NORMAL_WAIT_TIME);
        // Add first frequency piece
        AddPieceToContent(Dots1.GetComponent<Image>(), 0.0f);
        yield return new WaitForSeconds(NORMAL_WAIT_TIME);
        // Add second frequency piece
        AddPieceToContent(Dots1.GetComponent<Image>(), 0.0f);
        yield return new WaitForSeconds(NORMAL_WAIT_TIME);
        // Add connection ended piece
        AddPieceToContent(ConEnded, 0.0f);
        // notify audio manager
        AudioPlayer.PlaySoundForEvent(AudioEvent.ListenerCallShutdown, false, 1);
    }

    /// <summary>
    /// Searches the children from the last backwards and returns the right edge of the first
    /// frequency piece found, or 0 when there is none.
    /// </summary>
    private float GetXOfLastFrequencyPiece()
    {
        for (int i = ContentParent.transform.childCount - 1; i >= 0; i--)
        {
            Image obj = ContentParent.transform.GetChild(i).GetComponent<Image>();

            if (ObjectIsFrequencyPiece(obj))
                return obj.rectTransform.anchoredPosition.x + obj.rectTransform.sizeDelta.x;
        }
        return 0.0f;
    }

    private bool ObjectIsFrequencyPiece(Image obj)
    {
        if (obj == null)
            return false;

        for (int i = 0; i < FrequencyPieces.Length; i++)
        {
            // Instantiated copies are named after their prefab plus a clone suffix, so a name
            // match finds pieces added by AddPieceToContent.
            if (obj.gameObject.name.Contains(FrequencyPieces[i].gameObject.name))
                return true;
        }
        return false;
    }

    // UI fading
    private IEnumerator FadeMarker(float targetAlpha, float time)
    {
        float i = 0.0f;
        float rate = 1.0f / time;
        
        // Lerps from the current alpha by the growing fraction i, so the change eases out; a time
        // of 1 ends after about 1 s.
        while (i < 1)
        {
            Marker.alpha = Mathf.Lerp(Marker.alpha, targetAlpha, i);
            i += rate * Time.deltaTime;
            yield return null;
        }
        Marker.alpha = targetAlpha;
    }

    private IEnumerator FadePiece(Image piece, float time)
    {
        float i = 0.0f;
        float rate = 1.0f / time;
        // The piece starts at alpha 0 and fades toward 1, with progress shaped by
        // FrequencyFadeCurve; a time of 2 advances the curve input by 0.5 per second.
        Color targetColor = piece.color;
        targetColor.a = 0.0f;
        Color startColor = targetColor;

        piece.color = targetColor;
        targetColor.a = 1.0f;
        
        while (i < 1.0f)
        {
            float evaluation = FrequencyFadeCurve.Evaluate(i);
            piece.color = Color.Lerp(startColor, targetColor, evaluation);
            i += rate * Time.deltaTime;
            yield return null;
        }
    }
}
