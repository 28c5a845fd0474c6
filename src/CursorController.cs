using UnityEngine;

/// <summary>
/// Shows or hides the mouse cursor and gives it the look of what is hovered.
/// </summary>
public class CursorController : MonoBehaviour
{
    public enum CursorEvent
    {
        Normal,
        LinkHovered,
        DataChunkHovered
    }

    /// <summary>
    /// One texture per CursorEvent, in its order.
    /// </summary>
    public Texture2D[] _cursorTextures = new Texture2D[3];
    public Vector2 _hotspot;

    private static CursorController _instance;
    private CursorEvent _currentEvent;

    public static CursorController GetInstance()
    {
        if (!_instance)
            _instance = FindObjectOfType<CursorController>();
        return _instance;
    }

    private void Awake()
    {
        ShowCursor(CursorEvent.Normal, true);
    }

    public void ShowCursor(bool show)
    {
        Cursor.visible = show;
    }

    /// <summary>
    /// Keeps the look that is already shown unless forced.
    /// </summary>
    public void ShowCursor(CursorEvent cursorEvent, bool force)
    {
        if (!force && cursorEvent == _currentEvent)
            return;
        _currentEvent = cursorEvent;
        Cursor.SetCursor(_cursorTextures[(int)cursorEvent], _hotspot, CursorMode.Auto);
    }
}
