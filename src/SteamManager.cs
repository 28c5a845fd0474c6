/*
 * Keeps one Steam session for the whole game: the first instance initialises the API and survives
 * scene loads, later copies destroy themselves, and Update pumps callbacks only after a successful
 * init.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API when it wakes and runs its callbacks every frame; one instance lives across
/// scenes.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public const uint APP_ID = 480;
    public const uint APP_ID_DEMO = 481;

    private static SteamManager sInstance;

    public static bool Initialized { get; private set; }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        sInstance = this;
        DontDestroyOnLoad(gameObject);

        Initialized = SteamAPI.Init();
        if (!Initialized)
        {
            Debug.LogError("SteamAPI.Init() failed: Steam is not running.");
        }
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        // Destroyed duplicates return here, so they neither clear the instance nor shut down the
        // session that the first instance owns.
        if (sInstance != this)
        {
            return;
        }
        sInstance = null;
        if (Initialized)
        {
            SteamAPI.Shutdown();
            Initialized = false;
        }
    }
}
