// Stand-in for the game engine (UnityEngine): the player's platform. Application's folders come
// from HostSettings, and Quit has no player to end; Screen is a simulated window and
// Display.displays the simulated monitors, which the host may set (Screen.SetResolution,
// Display.displays); Cursor keeps its visibility, and no cursor image is drawn.
namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get { return HostSettings.DataPath; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static void Quit() { }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays = { new Display(1920, 1080) };

        /// <summary>The host's side: a monitor of the given size.</summary>
        public Display(int systemWidth, int systemHeight)
        {
            this.systemWidth = systemWidth;
            this.systemHeight = systemHeight;
        }

        public int systemWidth { get; private set; }
        public int systemHeight { get; private set; }
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
