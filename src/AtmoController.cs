/*
 * Plays the game's music through one persistent object: looping atmo tracks, short stingers,
 * document clips and a main theme, each layer with its own fade factor. Each request starts a
 * coroutine that fades out whatever `_currentMusicType` names, swaps clips and fades in again.
 * Atmo loops are not looped by the source: `Update` schedules each repeat on two alternating
 * sources against the DSP clock. Stingers and document clips pause the `AudioListener`, which
 * silences the atmo sources while the stinger and theme sources ignore the pause. When they end,
 * the music returns to the last atmo if `_returnToAtmo` is still set.
 */
using System.Collections;
using Orwell.Saving;
using UnityEngine;

public class AtmoController : MonoBehaviour
{
    // static instance, allows access from anywhere
    private static AtmoController _instance;
    /// <summary>
    /// Player's music volume; static, so it outlives this instance and is shared with any other
    /// copy.
    /// </summary>
    public static float _currentVolumeSetting = 1f;

    /// <summary>
    /// Per-layer ceilings; each source's volume is this ceiling times `_currentVolumeSetting` times
    /// the layer's fade factor.
    /// </summary>
    public float _maxAtmoVolume = 0.85f;
    public float _maxStingerAndDocumentVolume = 1f;
    public float _maxMainThemeVolume = 1f;

    // to fade in/out atmo 
    public float _atmoFadeMod = 1f;
    public float _stingerAndDocumentFadeMod = 1f;
    public float _mainThemeFadeMod = 1f;

    public AudioSource _stingerOrDocumentAudioSource;
    public AudioSource _mainThemeAudioSource;

    [Header("Day 1 Atmo at index == 1!")]
    public AudioClip[] _musicClipsStingerAndAtmos;
    /// <summary>
    /// Seconds from one scheduled atmo start to the next, indexed like the clip array; a value
    /// shorter than the clip makes consecutive loops overlap.
    /// </summary>
    public float[] _atmoRestartTimings;

    public float _fadeDuration = 2.5f;

    /// <summary>
    /// `MusicPiece` value of the atmo in use, used as an index into both arrays.
    /// </summary>
    private int _currentAtmo;
    /// <summary>
    /// Count of stingers still playing, so only the last one to finish hands back to the atmo.
    /// </summary>
    private int _stingersWaiting;
    /// <summary>
    /// DSP time at which `Update` starts the next atmo loop.
    /// </summary>
    private double _nextEventTime;

    /// <summary>
    /// Index of the atmo source that takes the next scheduled loop; it alternates between 0 and 1.
    /// </summary>
    private int flip;

    public AudioSource[] _atmoSources;
    public MusicType _currentMusicType;
    /// <summary>
    /// Running fade coroutines, kept so a new fade can stop the old one before both write the same
    /// fade factor.
    /// </summary>
    private IEnumerator _currentAtmoFade;
    private IEnumerator _currentStingerOrDocumentFade;
    /// <summary>
    /// Pending return after a non-looping document clip; stingers, atmos and new document clips
    /// cancel it.
    /// </summary>
    private IEnumerator _stopReturnToAtmoRoutine;

    /// <summary>
    /// Whether finished stingers or document music fade back into the atmo or leave silence.
    /// </summary>
    private bool _returnToAtmo = true;
    private bool _startAtmo;
    private bool _playFirstAtmoAfterLoading = true;
    /// <summary>
    /// Atmo requested while a save is loading; its default is `StopCurrentAtmo` (0).
    /// </summary>
    private MusicPiece _latestAtmoWhileLoadingSaveGame;
    private PlayClipButton _playButton;

    public enum MusicType
    {
        None,
        Atmo,
        Stinger,
        DocumentMusic
    }

    /// <summary>
    /// Numeric values index `_musicClipsStingerAndAtmos` and `_atmoRestartTimings`:
    /// `StopCurrentAtmo` takes 0, so `AtmoDayOne` is 1, and stingers take 7 to 11.
    /// </summary>
    public enum MusicPiece
    {
        StopCurrentAtmo,

        //atmo songs
        AtmoDayOne,
        AtmoDayTwo,
        AtmoDayThree,
        AtmoDayFour,
        AtmoDayFive,
        AtmoTension,

        //stinger songs
        StingerRecognition,
        StingerTension,
        StingerSadness,
        StingerRedemption,
        StingerDarKReveal
    }

    /// <summary>
    /// return static instance, allows access from anywhere
    /// </summary>
    public static AtmoController GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;

            // prevent being destroyed on scene change
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // there is already an AtmoController, so prevent creation
            Destroy(gameObject);
            return;
        }

        // prepare audio sources
        int i = 0;
        // Both atmo sources are rebuilt when the array is short or either entry is empty, so an
        // existing valid source at the other index is replaced too.
        if (_atmoSources.Length < 2 ||
            _atmoSources[0] == null ||
            _atmoSources[1] == null)
        {
            if (_atmoSources.Length < 2)
            {
                _atmoSources = new AudioSource[2];
            }

            // create audio sources for atmo usage
            for (; i < 2; i++)
            {
                GameObject go = new GameObject("Player");
                go.transform.parent = gameObject.transform;
                _atmoSources[i] = go.AddComponent<AudioSource>();
            }
        }

        // Reading the saved volume fills in defaults on the first run.
        SetVolumeSetting(SettingsHandler.GetSavedMusicVolume());

        // Atmo and main theme start at zero fade, so they stay silent until a fade in.
        _atmoFadeMod = 0f;
        UpdateAtmoVolume();

        _mainThemeFadeMod = 0f;
        UpdateMainThemeVolume();

        // The listener is paused during stingers and document music; these two sources must keep
        // playing through that pause.
        _stingerOrDocumentAudioSource.ignoreListenerPause = true;
        _mainThemeAudioSource.ignoreListenerPause = true;
        AudioListener.pause = false;
    }    

    /// <summary>
    /// Fades the atmo out, then drops both clips unless another atmo fade is registered by the time
    /// this fade ends.
    /// </summary>
    private IEnumerator StopCurrentAtmo()
    {
        _returnToAtmo = false;

        if (_currentMusicType == MusicType.Atmo)
        {
            _currentMusicType = MusicType.None;
        }

        yield return FadeAtmoMusic(fadeIn: false);

        if (_currentAtmoFade == null)
        {
            _atmoSources[0].clip = null;
            _atmoSources[1].clip = null;
        }
    }

    /// <summary>
    /// While a save is loading, stingers are dropped and only the latest atmo request is kept for
    /// `PlayLatestExecutedAtmoWhileLoading`.
    /// </summary>
    public void PlayMusicPiece(MusicPiece piece)
    {
        if (piece == MusicPiece.StopCurrentAtmo)
        {
            StartCoroutine(StopCurrentAtmo());
            FadeAtmoMusic(fadeIn: false);
            _returnToAtmo = false;

            if (_currentMusicType == MusicType.Atmo)
            {
                _currentMusicType = MusicType.None;
            }
        }
        else if (IsStinger(piece))
        {
            if (!SaveGameManager.Instance.UpdatingGameFromSaveGame)
            {
                StartCoroutine(PlayStinger((int)piece));
            }
        }
        else
        {
            if (!SaveGameManager.Instance.UpdatingGameFromSaveGame) // default play atmo
            {
                StartCoroutine(PlayAtmo((int)piece));
            }
            else
            {
                _latestAtmoWhileLoadingSaveGame = piece;
            }
        }
    }


    /// <summary>
    /// Checks if a music piece is a stinger
    /// </summary>
    /// <returns><c>true</c>, if @piece was a stinger, <c>false</c> otherwise.</returns>
    /// <param name="piece">Music piece</param>
    private bool IsStinger(MusicPiece piece)
    {
        // stinger music has the enum name "StingerNAME"
        return piece.ToString().ToLower().StartsWith("stinger");
    }

    /// <summary>
    /// Fades out the current atmo and starts the atmo with the given index.
    /// </summary>
    private IEnumerator PlayAtmo(int atmoIndex)
    {
        // An atmo can take over only from silence or another atmo; during a stinger or document
        // clip it is only recorded, and `ReturnToCurrentAtmo` starts it later.
        bool canPlay = _currentMusicType == MusicType.None ||
            _currentMusicType == MusicType.Atmo;

        Debug.Log("Trying to play atmo with index: " + atmoIndex +
                  ". Can be played: " + canPlay);

        if (canPlay)
        {
            if (_stopReturnToAtmoRoutine != null)
            {
                StopCoroutine(_stopReturnToAtmoRoutine);
            }

            _currentMusicType = MusicType.Atmo;
            FadeMainTheme(fadeIn: false);
            yield return StartCoroutine(FadeAtmoMusic(fadeIn: false));

            _atmoSources[0].Stop();
            _atmoSources[1].Stop();

            _atmoSources[0].clip = null;
            _atmoSources[1].clip = null;
        }
        else if (_currentAtmo != atmoIndex)
        {
            _atmoSources[0].Stop();
            _atmoSources[1].Stop();

            _atmoSources[0].clip = null;
            _atmoSources[1].clip = null;
        }

        _currentAtmo = atmoIndex;
        // Resetting to now makes the next `Update` schedule the first loop at once.
        _nextEventTime = AudioSettings.dspTime;
        _returnToAtmo = true;

        if (canPlay)
        {
            _startAtmo = true;
            StartCoroutine(FadeAtmoMusic(fadeIn: true));
        }
    }


    /// <summary>
    /// Play the latest atmo requested while loading a savegame
    /// </summary>
    public void PlayLatestExecutedAtmoWhileLoading()
    {
        // results in playing atmo
        PlayMusicPiece(_latestAtmoWhileLoadingSaveGame);
    }


    /// <summary>
    /// `musicIndex` is the `MusicPiece` value, which doubles as the clip index.
    /// </summary>
    private IEnumerator PlayStinger(int musicIndex)
    {        
        _currentMusicType = MusicType.Stinger;

        if (_stopReturnToAtmoRoutine != null)
        {
            StopCoroutine(_stopReturnToAtmoRoutine);
        }

        yield return StartCoroutine(FadeCurrentMusic(fadeIn: false));

        // Pausing the listener halts the atmo sources; the stinger source ignores the pause.
        AudioListener.pause = true;
        _atmoFadeMod = 0f;
        UpdateAtmoVolume();

        _stingerOrDocumentAudioSource.clip = _musicClipsStingerAndAtmos[musicIndex];
        _stingerOrDocumentAudioSource.loop = false;
        _stingerOrDocumentAudioSource.Play();

        _stingerAndDocumentFadeMod = 1f;
        UpdateStingerDocumentMusicVolume();

        // Example: stinger A starts, then B starts before A ends. A's wait ends with the count at
        // 1, so nothing happens; B's ends at 0 and hands back to the atmo.
        _stingersWaiting++;
        yield return new WaitForSeconds(_stingerOrDocumentAudioSource.clip.length);
        _stingersWaiting--;

        if (_currentMusicType == MusicType.Stinger &&
            _stingersWaiting == 0)
        {
            // some more seconds of silence...
            yield return new WaitForSeconds(0.5f);

            // Checked again after the gap, because a new stinger or document clip may have started
            // during it.
            if (_currentMusicType == MusicType.Stinger &&
                _stingersWaiting == 0)
            {
                StartCoroutine(ReturnToCurrentAtmo());
            }
        }
    }

    public void PlayMainTheme(bool forceRestart = false)
    {
        StartCoroutine(PlayMainThemeRoutine(forceRestart));
    }

    private IEnumerator PlayMainThemeRoutine(bool forceRestart)
    {
        // A theme already audible keeps playing unless a restart is forced.
        if (!forceRestart && _mainThemeAudioSource.volume > 0)
        {
            yield break;
        }

        // Clearing this makes any later return from a stinger or document clip end in silence
        // instead of resuming the atmo.
        _returnToAtmo = false;
        MusicType previousMusic = _currentMusicType;

        if (previousMusic != MusicType.None)
        {
            yield return StartCoroutine(FadeCurrentMusic(false));
        }

        _currentMusicType = MusicType.None;        
        _mainThemeAudioSource.Play();
        FadeMainTheme(true);
    }

    private IEnumerator PlayDocumentMusicRoutine(AudioClip clip, bool loop)
    {
        _currentMusicType = MusicType.DocumentMusic;

        if (_stopReturnToAtmoRoutine != null)
        {
            StopCoroutine(_stopReturnToAtmoRoutine);
        }

        yield return StartCoroutine(FadeCurrentMusic(false));

        _atmoFadeMod = 0f;
        UpdateAtmoVolume();

        // Skips pausing the listener while the end-of-game animation runs, leaving the atmo
        // sources unpaused.
        if (!EndOfGameAnimation.AnimationIsRunning)
        {
            AudioListener.pause = true;
        }

        _stingerOrDocumentAudioSource.clip = clip;
        _stingerOrDocumentAudioSource.loop = loop;
        _stingerOrDocumentAudioSource.Play();

        _stingerAndDocumentFadeMod = 1f;
        UpdateStingerDocumentMusicVolume();

        // Looping clips never end, so they return to the atmo only through
        // `StopCurrentDocumentMusic`.
        if(!loop)
        {
            // Adds the same half-second gap of silence that stingers get.
            _stopReturnToAtmoRoutine = WaitAndReturnToAtmo(clip.length + 0.5f);
            StartCoroutine(_stopReturnToAtmoRoutine);
        }
    }

    private IEnumerator WaitAndReturnToAtmo(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (_playButton != null)
        {
            _playButton.ResetButton();
        }

        StartCoroutine(ReturnToCurrentAtmo());
    }

    private IEnumerator ReturnToCurrentAtmo()
    {
        Debug.Log("Fading back to current atmo.");
        // This is set before the fade so that `Update` can already schedule atmo loops while the
        // fade runs.
        _currentMusicType = _returnToAtmo ? MusicType.Atmo : MusicType.None;

        yield return StartCoroutine(FadeStingerAndDocumentMusic(false));

        _stingerOrDocumentAudioSource.Stop();
        AudioListener.pause = false;
        _startAtmo = true;

        if (_returnToAtmo)
        {
            // The atmo fades back in over 4 seconds instead of the default `_fadeDuration`.
            StartCoroutine(FadeAtmoMusic(fadeIn: true, fadeDuration: 4));
        }
    }

    void Update()
    {
        // if the music type isn't atmo or there is no need to update the atmo, we can stop here
        if (_currentMusicType != MusicType.Atmo || !_startAtmo)
        {
            return;
        }

        // Each loop is scheduled about a second ahead. Example: with a restart timing of 60 and a
        // next time of 100, a loop is set for 100 on one source once `dspTime` passes 99, and the
        // next time becomes 160 for the other source.
        if (AudioSettings.dspTime + 1 > _nextEventTime)
        {
            Debug.Log("Update, playing atmo: " + _musicClipsStingerAndAtmos[_currentAtmo]);
            _atmoSources[flip].clip = _musicClipsStingerAndAtmos[_currentAtmo];
            _atmoSources[flip].PlayScheduled(_nextEventTime);

            // Alternating sources lets the next loop be queued while the current one is still
            // playing.
            flip = 1 - flip;
            // the next loop follows the one just scheduled, or now if that start has passed while a
            // stinger or document music played
            _nextEventTime = System.Math.Max(_nextEventTime, AudioSettings.dspTime) + _atmoRestartTimings[_currentAtmo];
        }
    }

    public void PlayFirstAtmoAfterLoading()
    {
        if (!_playFirstAtmoAfterLoading)
        {
            return;
        }

        StartCoroutine(PlayAtmo(1));
    }

    public void PlayDocumentMusic(AudioClip clip, bool loop, PlayClipButton playButton = null)
    {
        if(clip == null)
        {
            return;
        }

        if(playButton != null)
        {
            _playButton = playButton;
        }

        StartCoroutine(PlayDocumentMusicRoutine(clip, loop));
    }

    /// <summary>
    /// Stop playing the current document music and fade back to previous atmo.
    /// </summary>
    [ContextMenu("Stop Document Music and resume Atmo")]
    public void StopCurrentDocumentMusic()
    {
        if(_currentMusicType != MusicType.DocumentMusic)
        {
            return;
        }

        StartCoroutine(ReturnToCurrentAtmo());
    }








    // ------------ FADING METHODS --------------

    public void FadeMainTheme(bool fadeIn)
    {
        StartCoroutine(FadeMainThemeRoutine(fadeIn));
    }

    /// <summary>
    /// A duration of -1 stands for the default `_fadeDuration`.
    /// </summary>
    private IEnumerator FadeAtmoMusic(bool fadeIn, float fadeDuration = -1f)
    {
        if (fadeDuration == -1)
        {
            fadeDuration = _fadeDuration;
        }

        if (_currentAtmoFade != null)
        {
            StopCoroutine(_currentAtmoFade);
            Debug.Log("atmo is already fading, stopping old fade");
        }

        _currentAtmoFade = FadeAtmoRoutine(fadeIn, fadeDuration);
        // The new fade starts from the current fade factor, so cutting off an old fade causes no
        // jump in volume.
        yield return StartCoroutine(_currentAtmoFade);

        _currentAtmoFade = null;
    }

    private IEnumerator FadeStingerAndDocumentMusic(bool fadeIn)
    {
        if (_currentStingerOrDocumentFade != null)
        {
            StopCoroutine(_currentStingerOrDocumentFade);
            Debug.Log("stinger or document music is already fading, stopping old fade");
        }

        _currentStingerOrDocumentFade = FadeStingerAnddocumentMusicRoutine(fadeIn);
        yield return StartCoroutine(_currentStingerOrDocumentFade);

        _currentStingerOrDocumentFade = null;

        // Unpausing here lets the atmo sources run again once the stinger or document layer is
        // silent.
        if(!fadeIn)
        {
            AudioListener.pause = false;
        }
    }

    /// <summary>
    /// With `MusicType.None` this ends at once without fading anything.
    /// </summary>
    private IEnumerator FadeCurrentMusic(bool fadeIn)
    {
        if (_currentMusicType == MusicType.Atmo)
        {
            yield return StartCoroutine(FadeAtmoMusic(fadeIn));
        }
        else if (_currentMusicType == MusicType.Stinger || 
                 _currentMusicType == MusicType.DocumentMusic)
        {
            yield return StartCoroutine(FadeStingerAndDocumentMusic(fadeIn));
        }
    }

    /// <summary>
    /// The two fades run side by side; the main theme is not awaited.
    /// </summary>
    public void FadeAllMusic(bool fadeIn)
    {
        FadeMainTheme(fadeIn);
        StartCoroutine(FadeCurrentMusic(fadeIn));
    }

    private IEnumerator FadeAtmoRoutine(bool fadeIn, float fadeDuration)
    {
        float startVolume = _atmoFadeMod;
        int targetVolume = fadeIn ? 1 : 0;
        float elapsedTime = 0f;

        // `Mathf.Lerp` clamps its factor, so the last step lands exactly on the target. Example:
        // from 0.4 toward 0 over 2.5 s, the factor is 0.2 at 1.25 s. A duration of zero or less
        // changes nothing.
        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;

            _atmoFadeMod = Mathf.Lerp(startVolume, targetVolume, elapsedTime / fadeDuration);
            UpdateAtmoVolume();
            yield return null;
        }
    }


    private IEnumerator FadeStingerAnddocumentMusicRoutine(bool fadeIn)
    {
        float startVolume = _stingerAndDocumentFadeMod;
        int targetVolume = fadeIn ? 1 : 0;
        float elapsedTime = 0f;

        while (elapsedTime < _fadeDuration)
        {
            elapsedTime += Time.deltaTime;

            _stingerAndDocumentFadeMod = Mathf.Lerp(startVolume, targetVolume,
                                                    elapsedTime / _fadeDuration);
            UpdateStingerDocumentMusicVolume();
            yield return null;
        }
    }

    private IEnumerator FadeMainThemeRoutine(bool fadeIn)
    {
        float startVolume = _mainThemeFadeMod;
        int targetVolume = fadeIn ? 1 : 0;
        float elapsedTime = 0f;

        while (elapsedTime < _fadeDuration)
        {
            elapsedTime += Time.deltaTime;

            _mainThemeFadeMod = Mathf.Lerp(startVolume, targetVolume,
                                           elapsedTime / _fadeDuration);
            UpdateMainThemeVolume();
            yield return null;
        }
    }





    // ------------ VOLUME METHODS --------------

    public void Mute(bool b)
    {
        // Only the atmo and stinger or document sources are muted; the main theme source is left
        // as it is.
        _atmoSources[0].mute = 
            _atmoSources[1].mute =
            _stingerOrDocumentAudioSource.mute = b;

    }

    private void UpdateAtmoVolume()
    {
        // Example: a setting of 0.8 with ceiling 0.85 at full fade gives a source volume of 0.68.
        float vol = _currentVolumeSetting * _maxAtmoVolume * _atmoFadeMod;
        _atmoSources[0].volume = vol;
        _atmoSources[1].volume = vol;
    }

    private void UpdateMainThemeVolume()
    {
        _mainThemeAudioSource.volume = 
            _currentVolumeSetting * _maxMainThemeVolume * _mainThemeFadeMod;
    }

    private void UpdateStingerDocumentMusicVolume()
    {
        _stingerOrDocumentAudioSource.volume = 
            _currentVolumeSetting * _maxStingerAndDocumentVolume
                *_stingerAndDocumentFadeMod;
    }

    /// <summary>
    /// Sets the volume setting, which is used to update the atmosphere, stinger, and main theme volumes.
    /// </summary>
    /// <param name="volume">Global volume.</param>
    public void SetVolumeSetting(float volume)
    {
        // All three layers are recomputed, so fades in progress carry on from the new scale.
        _currentVolumeSetting = volume;
        UpdateAtmoVolume();
        UpdateMainThemeVolume();
        UpdateStingerDocumentMusicVolume();
    }
}
