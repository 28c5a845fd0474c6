using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// Sets the pivot and moves the rect so that it stays where it is.
    /// </summary>
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        Vector2 size = rectTransform.rect.size;
        Vector2 deltaPivot = rectTransform.pivot - pivot;
        Vector3 scale = rectTransform.localScale;
        Vector3 position = rectTransform.localPosition;
        rectTransform.pivot = pivot;
        rectTransform.localPosition = position - new Vector3(deltaPivot.x * size.x * scale.x, deltaPivot.y * size.y * scale.y);
    }
}
