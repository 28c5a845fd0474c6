using UnityEngine;

/// <summary>
/// Keeps imported elements stacked: when this element's height changes, the siblings after it move
/// down (or up) by the difference.
/// </summary>
public class RepositionSiblingsOnChange : MonoBehaviour
{
    float _height;

    RectTransform Rect { get { return transform as RectTransform; } }

    void Awake()
    {
        _height = Rect.sizeDelta.y;
    }

    void LateUpdate()
    {
        float height = Rect.sizeDelta.y;
        if (height == _height || transform.parent == null)
            return;

        float difference = height - _height;
        _height = height;
        for (int i = transform.GetSiblingIndex() + 1; i < transform.parent.childCount; i++)
        {
            Transform sibling = transform.parent.GetChild(i);
            sibling.localPosition = new Vector3(sibling.localPosition.x, sibling.localPosition.y - difference, sibling.localPosition.z);
        }
    }
}
