/*
 * Delays showing a chunk's window by _openDelay seconds through a coroutine and keeps at most one
 * pending request, so a newer hover replaces an older one. The presenter required on the same
 * object builds and destroys the window.
 */
using System.Collections;
using UnityEngine;

namespace Orwell.Applications
{
    /// <summary>
    /// Opens the window of a hovered data chunk once the pointer has rested on it for a moment, and
    /// closes it.
    /// </summary>
    [RequireComponent(typeof(ChunkInfoWindowToolPresenter))]
    public class ChunkInfoWindowTool : MonoBehaviour
    {
        public float _openDelay = 0.4f;

        Coroutine _openRequest;

        ChunkInfoWindowToolPresenter Presenter { get { return GetComponent<ChunkInfoWindowToolPresenter>(); } }

        public void OpenWindowDelayed(DataChunk chunk)
        {
            // For example, hovering chunk A and then chunk B within 0.4 s cancels A's request, so
            // only B's window appears.
            StopOpenRequests();
            _openRequest = StartCoroutine(OpenWindowRoutine(chunk));
        }

        IEnumerator OpenWindowRoutine(DataChunk chunk)
        {
            yield return new WaitForSeconds(_openDelay);
            // The request is cleared before the window is built so that a later StopOpenRequests
            // does not stop a coroutine that has already finished.
            _openRequest = null;
            if (chunk != null)
                Presenter.CreateWindow(chunk);
        }

        public void StopOpenRequests()
        {
            if (_openRequest != null)
            {
                StopCoroutine(_openRequest);
                _openRequest = null;
            }
        }

        public void CloseWindow()
        {
            StopOpenRequests();
            Presenter.DestroyWindow();
        }
    }
}
