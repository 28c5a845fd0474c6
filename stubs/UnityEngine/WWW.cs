// Stand-in for the game engine (UnityEngine): WWW, fetching a file:// or http(s) URL in the
// background. isDone turns true at the start of the first frame after the data is in (each frame
// waits for it up to its own length of real time; a coroutine that yields the WWW waits until
// then); a failure leaves no bytes.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly Task<byte[]> _task;

        public WWW(string url)
        {
            this.url = url;
            var uri = new Uri(url);
            _task = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : Http.GetByteArrayAsync(uri);
            Pending.Add(Poll);
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>The WAV file fetched, as a clip named after the file; its loadState is Failed when it is none.</summary>
        public AudioClip GetAudioClip() { return AudioClip.FromWav(Path.GetFileNameWithoutExtension(new Uri(url).LocalPath), bytes); }

        private bool Poll()
        {
            if (!Pending.Finished(_task)) return false;
            if (!_task.IsFaulted) bytes = _task.Result;
            isDone = true;
            return true;
        }
    }
}
