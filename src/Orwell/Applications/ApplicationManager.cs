/*
 * Finds, when it wakes, one scene object for each app and tool and keeps them in static
 * properties, so other code reaches them through the class instead of holding references.
 * OpenApplication picks an app by type, closes any of the four apps already open on the same
 * window side, opens it, updates the app lines and plays the open sound. CloseApplication closes
 * it and resets the lines only when the right side empties. The static properties are assigned
 * only in Awake, and each holds null when FindObjectOfType found no active object of its type.
 */
using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// Opens and closes the desktop apps and hands out the apps and tools of the game scene, each
    /// found among the scene's objects when the manager wakes.
    /// </summary>
    public class ApplicationManager : MonoBehaviour
    {
        public GameObject _gameHeaderUI;

        /// <summary>
        /// Cached by Awake or by the first GetInstance call that runs before it.
        /// </summary>
        private static ApplicationManager _instance;

        public static Reader Reader { get; private set; }
        /// <summary>
        /// Refers to the Listener type declared in the global namespace.
        /// </summary>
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
            // Unity's bool conversion treats a destroyed manager as missing too, so a stale
            // reference also triggers a new scene search.
            if (!_instance)
            {
                _instance = FindObjectOfType<ApplicationManager>();
            }
            return _instance;
        }

        private void Awake()
        {
            // Set here so GetInstance returns this without a search; a manager that wakes later
            // replaces it.
            _instance = this;
            Reader = FindObjectOfType<Reader>();
            Listener = FindObjectOfType<global::Listener>();
            Insider = FindObjectOfType<Insider>();
            Profile = FindObjectOfType<Profile>();
            LogoutTool = FindObjectOfType<LogoutTool>();
            IngameMenu = FindObjectOfType<IngameMenuTool>();
            DateTool = FindObjectOfType<DateTool>();
            TickerTool = FindObjectOfType<TickerTool>();
            TeaserScreenTool = FindObjectOfType<TeaserScreenTool>();
            ChunkInfoWindowTool = FindObjectOfType<ChunkInfoWindowTool>();
            DataChunkEvaluationTool = FindObjectOfType<DataChunkEvaluationTool>();
            DragUpdateTool = FindObjectOfType<DragUpdateTool>();
            CommentaryTool = FindObjectOfType<CommentaryTool>();
        }

        /// <summary>
        /// Only the four window apps map to an object; Empty and any other value give null, which
        /// the open and close calls treat as nothing to do.
        /// </summary>
        private App GetApp(App.AppType type)
        {
            switch (type)
            {
                case App.AppType.Reader:
                    return Reader;
                case App.AppType.Listener:
                    return Listener;
                case App.AppType.Insider:
                    return Insider;
                case App.AppType.Profile:
                    return Profile;
                default:
                    return null;
            }
        }

        /// <summary>
        /// An app shares its side of the desktop with no other: the app open there is closed first.
        /// </summary>
        public void OpenApplication(App.AppType type)
        {
            App app = GetApp(type);
            // Opening an app that is already open does nothing: no sound and no line update.
            if (app == null || app._currentlyOpened)
            {
                return;
            }

            // Only one app may be open per side. For example, opening Insider, which targets
            // Right, closes any other of these four that is open with Window Right, while an app
            // on Left stays open.
            foreach (App otherApp in new App[] { Reader, Listener, Insider, Profile })
            {
                if (otherApp != null && otherApp != app && otherApp._currentlyOpened && otherApp.Window == app.Window)
                {
                    otherApp.Close();
                }
            }

            app.Open();
            // AppLinePresenter may be absent from the scene, so the lines are only drawn when it
            // exists.
            if (AppLinePresenter.Instance != null)
            {
                AppLinePresenter.Instance.ShowLines(type);
            }
            AudioPlayer.PlaySoundForEvent(AudioEvent.SystemAppOpen);
        }

        public void OpenApplication(App.AppType type, App.Tab tab)
        {
            // The tab is shown even when the app was already open, because the early return
            // happens only inside the first overload; an unknown type shows nothing.
            OpenApplication(type);
            App app = GetApp(type);
            if (app != null)
            {
                app.OpenTab(tab);
            }
        }

        public void CloseApplication(App.AppType type)
        {
            App app = GetApp(type);
            if (app == null || !app._currentlyOpened)
            {
                return;
            }

            app.Close();
            // Only closing a right-side app resets the lines to Empty; closing a left-side app
            // leaves them as they are, and no sound plays on close.
            if (app.Window == App.WindowTarget.Right && AppLinePresenter.Instance != null)
            {
                AppLinePresenter.Instance.ShowLines(App.AppType.Empty);
            }
        }

        public bool IsOpened(App app)
        {
            // The app must not be null; the flag is read directly.
            return app._currentlyOpened;
        }

        public void ShowGameHeaderUI(bool show)
        {
            _gameHeaderUI.SetActive(show);
        }

        /// <summary>
        /// Ends what the player is doing with the apps: a drag is aborted and the chunk window closed.
        /// </summary>
        public void StopAllAppInteraction()
        {
            // The pointer may be in the middle of a drag when interaction is stopped, so the drag
            // is aborted first.
            if (DragTool.CurrentDragInstance != null)
            {
                DragTool.CurrentDragInstance.AbortDrag();
            }
            if (ChunkInfoWindowTool != null)
            {
                // A pending delayed open is cancelled so that it cannot show a window after the
                // close.
                ChunkInfoWindowTool.StopOpenRequests();
                ChunkInfoWindowTool.CloseWindow();
            }
        }
    }
}
