/*
 * The button stays non-interactive until ActivateButton(true) is called. A click stops the current
 * document music through AtmoController and resets the play button of the enclosing document.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stops the document music that its play button started.
/// </summary>
[RequireComponent(typeof(Button))]
public class StopClipButton : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(StopMusic);
        ActivateButton(false);
    }

    public void ActivateButton(bool enabled)
    {
        GetComponent<Button>().interactable = enabled;
    }

    private void StopMusic()
    {
        AtmoController.GetInstance().StopCurrentDocumentMusic();
        GetComponentInParent<Document>()._playClipButton.ResetButton();
    }
}
