using UnityEngine;

/// <summary>
/// Pulses the scale of its object until stopped.
/// </summary>
public class ScaleImageAnimation : MonoBehaviour
{
    public void LaunchAnimation()
    {
        throw new System.NotImplementedException();
    }

    public void StopAnimation()
    {
        throw new System.NotImplementedException();
    }
}
