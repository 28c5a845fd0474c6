// Stand-in for the game engine's sound (UnityEngine). No sound is made: a clip is its sample count
// and frequency (from a WAV file's header, or AudioClip.Create), and an AudioSource plays
// on simulated time (Time.unscaledDeltaTime, advanced at the start of each frame): a clip lasts its
// length, a looping one until stopped, a scheduled one starts at its AudioSettings.dspTime (the
// simulated audio clock). AudioListener.pause holds every source that does not ignore it.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState { Loaded, Failed }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency, loadState = AudioDataLoadState.Loaded };
        }

        /// <summary>A clip from the bytes of a WAV file; its loadState is Failed when they are not one.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            var clip = new AudioClip { name = name, loadState = AudioDataLoadState.Failed };
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return clip;
            int blockAlign = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4), body = pos + 8;
                if (id == "fmt " && size >= 16)
                {
                    clip.frequency = BitConverter.ToInt32(data, body + 4);
                    blockAlign = BitConverter.ToInt16(data, body + 12);
                }
                else if (id == "data" && blockAlign > 0)
                {
                    clip.samples = Math.Min(size, data.Length - body) / blockAlign;
                    clip.loadState = AudioDataLoadState.Loaded;
                    break;
                }
                pos = body + size + (size & 1);
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        [NonSerialized] private bool _playing, _tracked;
        [NonSerialized] private float _time;
        [NonSerialized] private double _startAt;
        [NonSerialized] private readonly List<float> _oneShots = new List<float>();

        /// <summary>Another clip stops what is playing, as in the engine.</summary>
        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value == _clip) return;
                _clip = value;
                _playing = false;
                _time = 0f;
            }
        }

        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }

        /// <summary>True while the clip or a one-shot plays, also while held by AudioListener.pause or waiting for its scheduled start.</summary>
        public bool isPlaying { get { return _playing || _oneShots.Count > 0; } }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        public void PlayScheduled(double time)
        {
            if (_clip == null || !CanPlay()) return;
            _playing = true;
            _time = 0f;
            _startAt = time;
            Track();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            _oneShots.Add(clip.length);
            Track();
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
            _oneShots.Clear();
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        private void OnEnable() { if (playOnAwake && _clip != null) Play(); }

        private void OnDisable() { Stop(); }

        private void Track()
        {
            if (_tracked) return;
            _tracked = true;
            Pending.Add(Advance);
        }

        private bool Advance()
        {
            if (IsAlive(this) && isPlaying && !(AudioListener.pause && !ignoreListenerPause))
            {
                float dt = Time.unscaledDeltaTime;
                for (int i = _oneShots.Count - 1; i >= 0; i--)
                    if ((_oneShots[i] -= dt) <= 0f) _oneShots.RemoveAt(i);
                double now = AudioSettings.dspTime;
                if (_playing && now > _startAt)
                {
                    _time += Math.Min(dt, (float)(now - _startAt));
                    if (_time >= _clip.length)
                    {
                        if (loop && _clip.length > 0f) _time %= _clip.length;
                        else { _playing = false; _time = 0f; }
                    }
                }
            }
            if (IsAlive(this) && isPlaying) return false;
            _tracked = false;
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        /// <summary>The simulated audio clock: seconds of unscaled time.</summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
