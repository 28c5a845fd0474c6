using UnityEngine;

public static class InputManager
{
    public static bool GetESCKeyDown()
    {
        throw new System.NotImplementedException();
    }
}
