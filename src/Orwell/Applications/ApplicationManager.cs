using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// Opens and closes the desktop apps and hands out the apps and tools of the game scene.
    /// </summary>
    public class ApplicationManager : MonoBehaviour
    {
        public static Reader Reader { get; private set; }
        public static global::Listener Listener { get; private set; }
        public static Insider Insider { get; private set; }
        public static Profile Profile { get; private set; }
        public static LogoutTool LogoutTool { get; private set; }
        public static IngameMenuTool IngameMenu { get; private set; }
        public static DateTool DateTool { get; private set; }
        public static TickerTool TickerTool { get; private set; }
        public static TeaserScreenTool TeaserScreenTool { get; private set; }
        public static ChunkInfoWindowTool ChunkInfoWindowTool { get; private set; }
        public static DataChunkEvaluationTool DataChunkEvaluationTool { get; private set; }
        public static DragUpdateTool DragUpdateTool { get; private set; }
        public static CommentaryTool CommentaryTool { get; private set; }

        public static ApplicationManager GetInstance()
        {
            throw new System.NotImplementedException();
        }

        private void Awake()
        {
            throw new System.NotImplementedException();
        }

        public void OpenApplication(App.AppType type)
        {
            throw new System.NotImplementedException();
        }

        public void OpenApplication(App.AppType type, App.Tab tab)
        {
            throw new System.NotImplementedException();
        }

        public void CloseApplication(App.AppType type)
        {
            throw new System.NotImplementedException();
        }

        public bool IsOpened(App app)
        {
            throw new System.NotImplementedException();
        }

        public void ShowGameHeaderUI(bool show)
        {
            throw new System.NotImplementedException();
        }

        public void StopAllAppInteraction()
        {
            throw new System.NotImplementedException();
        }
    }
}
