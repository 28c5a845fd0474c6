using UnityEngine;

/// <summary>
/// Keeps imported elements stacked: when this element's height changes, the siblings below it move by the difference.
/// </summary>
public class RepositionSiblingsOnChange : MonoBehaviour
{
    void Update()
    {
        throw new System.NotImplementedException();
    }
}
