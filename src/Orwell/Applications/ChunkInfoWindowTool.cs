using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// Opens the window of a hovered data chunk after a short delay, and closes it.
    /// </summary>
    [RequireComponent(typeof(ChunkInfoWindowToolPresenter))]
    public class ChunkInfoWindowTool : MonoBehaviour
    {
        public void OpenWindowDelayed(DataChunk chunk)
        {
            throw new System.NotImplementedException();
        }

        public void StopOpenRequests()
        {
            throw new System.NotImplementedException();
        }

        public void CloseWindow()
        {
            throw new System.NotImplementedException();
        }
    }
}
