using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API when it wakes and runs its callbacks every frame.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public const uint APP_ID = 480;
    public const uint APP_ID_DEMO = 481;

    public static bool Initialized { get; private set; }
}
