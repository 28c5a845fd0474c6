/*
 * Shows the image and rotates the object -60 degrees about z once per step, with a wait between
 * steps, then hides the image; for example, 6 steps make one full turn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DropSlotCircleAnimation : MonoBehaviour 
{
    private static readonly float ROTATION_DEGREE_PER_UPDATE = -60f;

    public Image _image;

    public IEnumerator ShowRotationAnimationRoutine(int numberOfUpdates, float timeBetweenUpdates)
    {
        _image.enabled = true;
        for (int i = 0; i < numberOfUpdates; i++)
        {
            transform.Rotate(0, 0, ROTATION_DEGREE_PER_UPDATE);
            yield return new WaitForSeconds(timeBetweenUpdates);
        }
        _image.enabled = false;
    }  
}
