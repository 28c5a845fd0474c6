/*
 * On each pointer click, asks the AudioPlayer singleton to play the configured event with its loop
 * flag and repeat count.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundPlayer : MonoBehaviour, IPointerClickHandler
{
    public AudioEvent EventOnClick;
    public bool Loop;
    public int PlayXTimes = 1;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Without an AudioPlayer in the scene, the click logs an error and plays nothing.
        if (AudioPlayer.Instance != null)
        {
            AudioPlayer.PlaySoundForEvent(EventOnClick, Loop, PlayXTimes);
        }
        else
        {
            Debug.LogErrorFormat("Button sound player on \"{0}\" could not play a sound. There is no AudioPlayer!", gameObject.name);
        }
    }
}
