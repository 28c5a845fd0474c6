/*
 * Shows the settings button only while the main menu is in its profile view, fading its image in
 * and out, and opens the settings view when clicked. The GameObject's active flag and the image's
 * raycast target together record whether the button is shown, fading in or fading out.
 */
using Orwell.Applications;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SettingsButton : MonoBehaviour, IPointerClickHandler
{
    private Image mImage;
    private bool mAwakeDone;

    private void Awake()
    {
        mImage = GetComponent<Image>();
        // Subscribed in Awake, before the object deactivates itself, so view changes still reach
        // it while it is hidden.
        MainMenuScreenHandler.Instance.OnMainMenuViewChanged.AddListener(OnMainMenuViewChanged);

        mImage.color = new Color(mImage.color.r, mImage.color.g, mImage.color.b, 0.0f);
        gameObject.SetActive(false);
    }

    private void OnMainMenuViewChanged(MainMenuScreenHandler.MainMenuView view)
    {
        if (view == MainMenuScreenHandler.MainMenuView.ProfileView)
        {
            // The active check stops a repeated view change from starting a second fade over a
            // running fade-in; a running fade-out (clicks already off) is stopped and turned back.
            if (!gameObject.activeSelf || !mImage.raycastTarget)
            {
                StopAllCoroutines();
                gameObject.SetActive(true);
                mImage.raycastTarget = true;
                StartCoroutine(FadeButton(true, 0.3f));
            }
        }
        else
        {
            if (gameObject.activeSelf)
            {
                // Raycasts go off first so clicks stop at once and the ProfileView branch can tell
                // that a fade-out is running.
                mImage.raycastTarget = false;
                StartCoroutine(FadeButton(false, 0.3f));
            }
        }
    }

    // IPointerClickHandler implementation
    public void OnPointerClick(PointerEventData eventData)
    {
        MainMenuScreenHandler.Instance.OpenMenu(MainMenuScreenHandler.MainMenuView.Settings, true, true);
    }

    public void FirstStartFadeIn()
    {
        gameObject.SetActive(true);
        StartCoroutine(FadeButton(true, 0.3f));
    }
    
    private System.Collections.IEnumerator FadeButton(bool fadeIn, float time)
    {
        float i = 0.0f;
        float rate = 1.0f/time;
        Color target = mImage.color;

        if(fadeIn) { target.a = 1; }
        else { target.a = 0; }
        
        // Each frame lerps from the current colour by the growing fraction i, so the fade eases
        // out; a time of 0.3 gives a rate of about 3.33 per second, so the loop ends after roughly
        // 0.3 s.
        while(i < 1)
        {
            mImage.color = Color.Lerp( mImage.color, target, i);
            i += Time.deltaTime * rate;
            yield return null;
        }
        mImage.color = target;

        if (!fadeIn) { gameObject.SetActive(false); }
    }
}
