/*
 * Logs an error and pauses the editor whenever this component is disabled.
 */
using UnityEngine;

public class OnDisableNotifier : MonoBehaviour
{
    private void OnDisable()
    {
        Debug.LogError(this + " got disabled.");
        Debug.Break();
    }
}
