/*
 * Plays the game's event sound effects and call voice-overs through one persistent singleton
 * component. Static entry points forward to Instance, which maps an AudioEvent to a clip. The clip
 * comes either from the inspector-assigned fields or, when the streaming-assets flag is set, from
 * a dictionary that coroutines fill at Start from .wav files. Single plays are one-shots on the
 * shared AudioSource, while looped and repeated plays each get their own AudioSource added to the
 * same GameObject; looped ones are kept in a static list so they can be stopped by event and
 * re-volumed. A source's volume is _maxSoundVolume times a user setting read in Awake, and most
 * static calls dereference Instance without a null check, so they rely on Awake having run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Orwell.Saving;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first AudioPlayer whose Awake runs; any later copy destroys its GameObject
    /// and leaves this reference unchanged.
    /// </summary>
    public static AudioPlayer Instance;

    /// <summary>
    /// User volume factor, kept static; it is multiplied by _maxSoundVolume, so 0.85 * 0.5 gives a
    /// source volume of 0.425.
    /// </summary>
    private static float _currentVolumeSetting = 1.0f;

    /// <summary>
    /// Holds only the sources made for looped plays: SetVolumeSetting re-volumes them and
    /// StopSoundForEvent finds them by clip. Sources made for repeated plays are not added here.
    /// </summary>
    private static List<AudioSource> _loopAudioSources;

    /// <summary>
    /// The component's own source, which carries every non-looped one-shot and every voice-over, so
    /// Mute and StopCallVoiceOver act on all of them together.
    /// </summary>
    private AudioSource _audioSource;
    /// <summary>
    /// The last voice-over loaded from Resources; it is null when that load found no asset.
    /// </summary>
    private AudioClip _currentCallVoiceOver;

    // outsourced to streamingassets - nobody wants to rebuild regularly anyway
    private bool _loadFilesFromStreamingAssets = false;

    // internal clips preferred over streamingassets
    public AudioClip ingame_menu_close;
    public AudioClip ingame_menu_open;
    public AudioClip listener_new_call;
    public AudioClip listener_new_chat;
    public AudioClip listener_new_chat_message;
    public AudioClip listener_new_mail;
    public AudioClip ListenerCallDialIn;
    public AudioClip ListenerCallBeep;
    public AudioClip ListenerCallPickup;
    public AudioClip ListenerCallShutdown;
    public AudioClip ListenerChatStart;
    public AudioClip ListenerChatStop;
    public AudioClip main_menu_agree_toc;
    public AudioClip main_menu_boot;
    public AudioClip main_menu_cancel;
    public AudioClip main_menu_create_profile;
    public AudioClip main_menu_delete_profile;
    public AudioClip main_menu_error;
    public AudioClip main_menu_loading_finished;
    public AudioClip main_menu_login;
    public AudioClip main_menu_next_step;
    public AudioClip main_menu_step_back;
    public AudioClip Profiler_change_active_profile;
    public AudioClip Profiler_change_profile;
    public AudioClip profiler_change_status;
    public AudioClip profiler_datachunk_invalid;
    public AudioClip Profiler_Target_Hover;
    public AudioClip profiler_target_new;
    public AudioClip reader_bookmark_new;
    public AudioClip system_app_open;
    public AudioClip system_data_chunk_ignore;
    public AudioClip system_data_chunk_un_ignore;
    public AudioClip system_data_chunk_window_close;
    public AudioClip system_data_chunk_window_open;
    public AudioClip system_datachunk_apply;
    public AudioClip system_datachunk_hold;
    public AudioClip system_datachunk_hover;
    public AudioClip system_datachunk_pickup;
    public AudioClip system_datachunk_vanish;
    public AudioClip system_log_out;
    public AudioClip system_logout;
    public AudioClip system_logout_continue;
    public AudioClip system_connection_lost;
    public AudioClip system_connection_lost_notification;
    public AudioClip system_connection_established;
    public AudioClip system_new_commentary;
    public AudioClip system_new_ticker;
    public AudioClip system_tab_open;
    public AudioClip system_text_link_follow;
    public AudioClip system_tool_unlocked;
    public AudioClip drop_slot_correct;

    // if a new sound wants some custom property can't be set inside the prefab,
    // create a new field here and a case in the switch for each clip and give it a name
    // equal to the files name, but without ending (10_Beep -> 10_Beep.wav)
    // (yes - each. single. one!)
    private Dictionary<AudioEvent, AudioClip> _soundlist = new Dictionary<AudioEvent, AudioClip>();

    /// <summary>
    /// Maximum volume of any sound, sound volume for different sounds is set by this as a percentage of this value
    /// </summary>
    public float _maxSoundVolume = .85f;

    // Use this for initialization
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A duplicate returns before it reads the volume setting or creates the list, so only
            // the kept instance initialises these.
            Destroy(gameObject);
            return;
        }

        // set the volume according to settings
        SetVolumeSetting(SettingsHandler.GetSavedSoundVolume());

        // This is assigned after SetVolumeSetting has already run, which is why SetVolumeSetting
        // falls back to GetComponent while _audioSource is null and skips the loop list while that
        // list is null.
        _audioSource = GetComponent<AudioSource>();
        _loopAudioSources = new List<AudioSource>();
    }

    private void Start()
    {
        if (_loadFilesFromStreamingAssets)
        {
            // Only files directly in StreamingAssets/Sounds are read, and only those with the
            // exact extension .wav are used.
            var streamingAssetsSoundFolder = Application.streamingAssetsPath + "/Sounds/";
            var directoryinfo = new DirectoryInfo(streamingAssetsSoundFolder);
            var fileinfo = directoryinfo.GetFiles();

            foreach (var file in fileinfo)
            {
                if (file.Extension == ".wav")
                {
                    // The file name is turned into an enum name, e.g. system_app_open.wav becomes
                    // "system app open", then "System App Open", then "SystemAppOpen".
                    var name = file.Name.Replace(".wav", string.Empty).Replace("_", " ");
                    name = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name);
                    name = name.Replace(" ", string.Empty);
                    // Each file loads in its own coroutine, so clips arrive over later frames, and
                    // GetClip returns null for an event until its file has loaded.
                    StartCoroutine(LoadSound(file.FullName, name));
                }
            }
        }
        // Lets effects and voice-overs on the shared source keep playing while AudioListener.pause
        // is set.
        _audioSource.ignoreListenerPause = true;
    }

    private IEnumerator LoadSound(string path, string name)
    {
        var www = new WWW("file://" + path);
        yield return www;
        var sound = www.GetAudioClip();
        // Waits, yielding again, until the clip's audio data reports Loaded before the clip is
        // stored.
        while (sound.loadState != AudioDataLoadState.Loaded)
        {
            yield return www;
        }
        try
        {
            // Enum.Parse throws when the name has no AudioEvent member, and Add throws when the
            // event is already stored; either way the warning is logged and the clip is dropped.
            _soundlist.Add((AudioEvent) System.Enum.Parse(typeof (AudioEvent), name), sound);
        }
        catch
        {
            Debug.LogWarning(name + ".wav is an invalid file name. Check spelling or add to enum in AudioPlayer.cs");
        }
    }

    public static void PlaySoundForEvent(AudioEvent eventname, bool loop = false, int times = 1)
    {
        // While a save game is being applied, every request returns here without playing anything.
        if (SaveGameManager.Instance != null && SaveGameManager.Instance.UpdatingGameFromSaveGame)
        {
            return;
        }

        // Only a count of exactly 1 honours loop. Any other count, including 0 or a negative one,
        // goes to PlaySoundForTimes, which ignores loop and plays nothing for counts below 1.
        if (times == 1)
        {
            Instance.PlaySound(eventname, loop);
        }
        else
        {
            Instance.StartCoroutine(Instance.PlaySoundForTimes(eventname, times));
        }
    }

    /// <summary>
    /// Stops and destroys at most one looped source per call: the first one whose clip matches this
    /// event's clip.
    /// </summary>
    public static void StopSoundForEvent(AudioEvent eventname)
    {
        Instance.RemoveAudioSource(eventname);
    }

    public static void PlayCallVoiceOver(long messageId)
    {
        // Hex formatting gives uppercase digits with no padding, e.g. 255 becomes "FF" and the
        // resource path VoiceOver/0xFF.
        string message = messageId.ToString("X");
        Instance.PlayCallVoiceOver(message);
    }

    public static void StopCallVoiceOver()
    {
        Instance._audioSource.Stop();
        // Releases the voice-over clip's data after the shared source has been stopped.
        Resources.UnloadAsset(Instance._currentCallVoiceOver);
    }

    public static float GetAudioEventLength(AudioEvent eventname)
    {
        return Instance.GetClip(eventname).length;
    }

    public static float GetCommentaryLength()
    {
        // If no voice-over has been loaded, reading length throws, and the catch reports 0
        // instead.
        try
        {
            return Instance._currentCallVoiceOver.length;
        }
        catch
        {
            return 0;
        }
    }

    private void PlaySound(AudioEvent eventname, bool loop)
    {
        Debug.Log("playing sound with eventname: " + eventname);
        if (loop)
        {
            // Each looped play gets a fresh source, so starting the same event twice gives two
            // looping copies, and StopSoundForEvent removes one of them per call.
            var loopSource = CreateAudioSource();
            loopSource.loop = true;
            loopSource.clip = GetClip(eventname);
            loopSource.Play();
            _loopAudioSources.Add(loopSource);
        }
        else
        {
            var clip = GetClip(eventname);

            if (clip != null)
            {
                // PlayOneShot layers clips on the shared source, so overlapping effects do not cut
                // each other off; a scale of 1 plays them at the source volume.
                _audioSource.PlayOneShot(clip, 1f);
                Debug.Log("Playing oneshot audio: " + eventname + ", clip: " + clip.name + ", vol: " + GetCurrentSoundVolume());
            }
            else
            {
                Debug.LogErrorFormat("PlaySound: no clip for event '{0}' found.", eventname);
            }
        }
    }

    /// <summary>
    /// Each repetition waits for the clip to end, then pauses 0.8 seconds, so three times takes
    /// three clip lengths plus 2.4 seconds. The created source is removed afterwards.
    /// </summary>
    private IEnumerator PlaySoundForTimes(AudioEvent eventname, int times)
    {
        // A separate source lets the loop poll isPlaying for this clip alone, without one-shots on
        // the shared source affecting it.
        var createdSource = CreateAudioSource();
        createdSource.clip = GetClip(eventname);

        for (var i = 0; i < times; i++)
        {
            createdSource.Play();
            while (createdSource.isPlaying)
            {
                // Waits one frame per check until the clip has finished.
                yield return null;
            }

            createdSource.Stop();
            yield return new WaitForSeconds(0.8f);
        }

        // Destroys only the AudioSource component, not the GameObject.
        Destroy(createdSource);
    }

    private AudioClip GetClip(AudioEvent eventname)
    {
        // In streaming mode the dictionary is the only lookup; TryGetValue leaves clip null for
        // any event that has not been loaded.
        if (_loadFilesFromStreamingAssets)
        {
            AudioClip clip;
            _soundlist.TryGetValue(eventname, out clip);

            return clip;
        }

        switch (eventname)
        {
            case AudioEvent.IngameMenuClose:
                return ingame_menu_close;
            case AudioEvent.IngameMenuOpen:
                return ingame_menu_open;
            case AudioEvent.ListenerNewCall:
                return listener_new_call;
            case AudioEvent.ListenerNewChat:
                return listener_new_chat;
            case AudioEvent.ListenerNewChatMessage:
                return listener_new_chat_message;
            case AudioEvent.ListenerNewMail:
                return listener_new_mail;
            case AudioEvent.ListenerCallDialIn:
                return ListenerCallDialIn;
            case AudioEvent.ListenerCallBeep:
                return ListenerCallBeep;
            case AudioEvent.ListenerCallPickup:
                return ListenerCallPickup;
            case AudioEvent.ListenerChatStart:
                return ListenerChatStart;
            case AudioEvent.ListenerChatStop:
                return ListenerChatStop;
            case AudioEvent.ListenerCallShutdown:
                return ListenerCallShutdown;
            case AudioEvent.MainMenuAgreeToc:
                return main_menu_agree_toc;
            case AudioEvent.MainMenuBoot:
                return main_menu_boot;
            case AudioEvent.MainMenuCancel:
                return main_menu_cancel;
            case AudioEvent.MainMenuCreateProfile:
                return main_menu_create_profile;
            case AudioEvent.MainMenuDeleteProfile:
                return main_menu_delete_profile;
            case AudioEvent.MainMenuError:
                return main_menu_error;
            case AudioEvent.MainMenuLoadingFinished:
                return main_menu_loading_finished;
            case AudioEvent.MainMenuLogin:
                return main_menu_login;
            case AudioEvent.MainMenuNextStep:
                return main_menu_next_step;
            case AudioEvent.MainMenuStepBack:
                return main_menu_step_back;
            case AudioEvent.ProfilerChangeActiveProfile:
                return Profiler_change_active_profile;
            case AudioEvent.ProfilerChangeProfile:
                return Profiler_change_profile;
            case AudioEvent.ProfilerChangeStatus:
                return profiler_change_status;
            case AudioEvent.ProfilerDatachunkInvalid:
                return profiler_datachunk_invalid;
            case AudioEvent.ProfilerTargetHover:
                return Profiler_Target_Hover;
            case AudioEvent.ProfilerTargetNew:
                return profiler_target_new;
            case AudioEvent.ReaderBookmarkNew:
                return reader_bookmark_new;
            case AudioEvent.SystemAppOpen:
                return system_app_open;
            case AudioEvent.SystemDataChunkIgnore:
                return system_data_chunk_ignore;
            case AudioEvent.SystemDataChunkUnIgnore:
                return system_data_chunk_un_ignore;
            case AudioEvent.SystemDataChunkWindowClose:
                return system_data_chunk_window_close;
            case AudioEvent.SystemDataChunkWindowOpen:
                return system_data_chunk_window_open;
            case AudioEvent.SystemDatachunkApply:
                return system_datachunk_apply;
            case AudioEvent.SystemDatachunkHold:
                return system_datachunk_hold;
            case AudioEvent.SystemDatachunkHover:
                return system_datachunk_hover;
            case AudioEvent.SystemDatachunkPickup:
                return system_datachunk_pickup;
            case AudioEvent.SystemDatachunkVanish:
                return system_datachunk_vanish;
            case AudioEvent.SystemLogOut:
                return system_log_out;
            case AudioEvent.SystemLogout:
                return system_logout;
            case AudioEvent.SystemLogoutContinue:
                return system_logout_continue;
            case AudioEvent.SystemConnectionLost:
                return system_connection_lost;
            case AudioEvent.SystemConnectionLostNotification:
                return system_connection_lost_notification;
            case AudioEvent.SystemConnectionEstablished:
                return system_connection_established;
            case AudioEvent.SystemNewCommentary:
                return system_new_commentary;
            case AudioEvent.SystemNewTicker:
                return system_new_ticker;
            case AudioEvent.SystemTabOpen:
                return system_tab_open;
            case AudioEvent.SystemTextLinkFollow:
                return system_text_link_follow;
            case AudioEvent.SystemToolUnlocked:
                return system_tool_unlocked;
            case AudioEvent.DropSlotCorrect:
                return drop_slot_correct;
            // DropSlotError has no field of its own and reuses the main menu error clip.
            case AudioEvent.DropSlotError:
                return main_menu_error;
            // Events with no case here return null.
            default:
                return null;
        }
    }

    private AudioSource CreateAudioSource()
    {
        // The source is added to this persistent GameObject, so it survives scene loads together
        // with the singleton.
        var source = gameObject.AddComponent<AudioSource>();

        source.playOnAwake = false;
        // A value of 0 makes the source fully 2D, so its level does not depend on where the
        // listener is.
        source.spatialBlend = 0.0f;

        // Volume is set only here; afterwards SetVolumeSetting updates just the sources held in
        // _loopAudioSources.
        SetVolume(source);

        // Matches the shared source, so looped and repeated plays also continue while the listener
        // is paused.
        source.ignoreListenerPause = true;

        return source;
    }

    private void RemoveAudioSource(AudioEvent eventname)
    {
        var clip = GetClip(eventname);
        for (var i = 0; i < _loopAudioSources.Count; i++)
        {
            // Matching is by clip reference, so two events that map to the same clip can stop each
            // other's loops.
            if (_loopAudioSources[i].clip == clip)
            {
                var audiosource = _loopAudioSources[i];
                _loopAudioSources.RemoveAt(i);
                Destroy(audiosource);
                // Returning right after RemoveAt means the loop never continues over the shifted
                // list.
                return;
            }
        }
    }

    private void PlayCallVoiceOver(string messageId)
    {
        Debug.Log("trying to play voice over with objectId: VoiceOver/0x" + messageId);

        // Resources.Load returns null when no clip exists at the path; playback is then skipped
        // and the field stays null.
        _currentCallVoiceOver = Resources.Load<AudioClip>("VoiceOver/0x" + messageId);

        if (_currentCallVoiceOver != null)
        {
            Debug.Log("Playing: " + _currentCallVoiceOver);
            _audioSource.PlayOneShot(_currentCallVoiceOver, 1f);
        }
    }

    public static void Mute(bool b)
    {
        if (Instance == null)
        {
            return;
        }

        // Mutes only the shared source; looped and repeated sources keep playing.
        Instance._audioSource.mute = b;
    }

    private void SetVolume(AudioSource source)
    {
        // The source volume is the product of the two factors, e.g. 0.85 * 1.0 = 0.85 at the
        // default setting.
        source.volume = _maxSoundVolume * _currentVolumeSetting;
    }

    public void SetVolumeSetting(float value)
    {
        _currentVolumeSetting = value;

        if (_audioSource == null)
        {
            // Covers the call from Awake, which runs before _audioSource has been assigned.
            SetVolume(GetComponent<AudioSource>());
        }
        else
        {
            SetVolume(_audioSource);
        }

        // The list is still null during that first call from Awake.
        if (_loopAudioSources != null)
        {
            for (var i = 0; i < _loopAudioSources.Count; i++)
            {
                SetVolume(_loopAudioSources[i]);
            }
        }
    }

    /// <summary>
    /// The volume SetVolume gives each source; one-shots play at it, with a volume scale of 1.
    /// </summary>
    public float GetCurrentSoundVolume()
    {
        return _maxSoundVolume * _currentVolumeSetting;
    }
}
