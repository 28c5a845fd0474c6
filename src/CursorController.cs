using UnityEngine;

public class CursorController : MonoBehaviour
{
    public enum CursorEvent
    {
        Normal,
        LinkHovered,
        DataChunkHovered
    }

    public static CursorController GetInstance()
    {
        throw new System.NotImplementedException();
    }

    public void ShowCursor(bool show)
    {
        throw new System.NotImplementedException();
    }

    public void ShowCursor(CursorEvent cursorEvent, bool force)
    {
        throw new System.NotImplementedException();
    }
}
