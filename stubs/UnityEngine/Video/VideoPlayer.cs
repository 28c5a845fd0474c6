// Stand-in for the game engine's video player (UnityEngine.Video). No picture or sound is decoded:
// a clip is its length and frame rate (the host makes one with new VideoClip(length, frameRate)).
// Playing advances on simulated time (Time.unscaledDeltaTime, at the start of each frame): the
// frame of the current time becomes ready (frameReady, while sendFrameReadyEvents is on), the
// first one in the frame after Play; at the clip's end the player stops and loopPointReached is
// raised. Disabling the player stops it.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        /// <summary>The host's side: a clip of the given length in seconds.</summary>
        public VideoClip(double length, double frameRate)
        {
            this.length = length;
            this.frameRate = frameRate;
        }

        public double length { get; private set; }
        public double frameRate { get; private set; }
        public ulong frameCount { get { return (ulong)Math.Round(length * frameRate); } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler loopPointReached;
        public event FrameReadyEventHandler frameReady;

        [NonSerialized] private bool _playing, _tracked;
        [NonSerialized] private double _time;
        [NonSerialized] private long _readyFrame = -1;

        public VideoClip clip { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public bool isPlaying { get { return _playing; } }
        public ulong frameCount { get { return clip != null ? clip.frameCount : 0; } }

        /// <summary>The frame at the current time; setting it moves there.</summary>
        public long frame
        {
            get { return clip != null ? (long)(_time * clip.frameRate) : -1; }
            set { if (clip != null) _time = value / clip.frameRate; }
        }

        /// <summary>No sound is decoded, so which tracks play, and where, changes nothing here.</summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        /// <summary>Plays from the current frame, or from the start once the end was reached.</summary>
        public void Play()
        {
            if (clip == null) return;
            if (_time >= clip.length)
            {
                _time = 0;
                _readyFrame = -1;
            }
            _playing = true;
            if (_tracked) return;
            _tracked = true;
            Pending.Add(Advance);
        }

        public void Stop()
        {
            _playing = false;
            _time = 0;
            _readyFrame = -1;
        }

        private void OnDisable() { Stop(); }

        private bool Advance()
        {
            if (!IsAlive(this) || !_playing || clip == null)
            {
                _tracked = false;
                return true;
            }
            bool ended = false;
            if (_readyFrame >= 0)
            {
                _time += Time.unscaledDeltaTime;
                ended = _time >= clip.length;
                if (ended) _time = clip.length;
            }
            long shown = Math.Max(0, Math.Min(frame, (long)frameCount - 1));
            if (shown != _readyFrame)
            {
                _readyFrame = shown;
                if (sendFrameReadyEvents) frameReady?.Invoke(this, shown);
            }
            if (ended)
            {
                _playing = false;
                loopPointReached?.Invoke(this);
            }
            return false;
        }
    }
}
