/*
 * Reports whether Escape was pressed during the current frame.
 */
using UnityEngine;

public static class InputManager
{
    public static bool GetESCKeyDown()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }
}
