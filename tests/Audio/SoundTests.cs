/*
 * Tests for the sound layer: event sounds played through AudioPlayer, the atmo music of
 * AtmoController with its stingers, main theme and document music, and voice-over timings read
 * from a JSON resource. The two builders create the player or the controller inside Engine.Build,
 * and the atmo builder also adds a SaveGameManager and runs one frame before returning. Time-based
 * checks advance the engine with Engine.RunFor and read AudioSource state and AudioListener.pause
 * between steps, so each wait is chosen to land before or after a fade or a clip end. The atmo
 * tests reset the static AudioListener.pause first, because stinger and document music set it.
 */
using System.IO;
using Orwell.Documents;
using Orwell.Saving;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class SoundTests : EngineTest
{
    private static AudioPlayer BuildAudioPlayer()
    {
        // The player is created inside the build lambda and handed out through this captured
        // local.
        AudioPlayer player = null;
        Engine.Build(() => player = Sound("ingame_menu_open", "main_menu_error", "system_datachunk_hold"));
        return player;
    }

    private static AtmoController BuildAtmoController(AudioClip[] clips)
    {
        AtmoController atmo = null;
        Engine.Build(() =>
        {
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            atmo = Atmo(clips);
        });
        // One frame lets the built objects run their Start before the test drives the controller.
        Engine.Frame();
        return atmo;
    }

    [Fact]
    public void EventSoundsPlayTheirClipsAtTheSetVolume()
    {
        AudioPlayer player = BuildAudioPlayer();
        AudioSource source = player.GetComponent<AudioSource>();
        // The source starts at 0.85 × 0.8 = 0.68, the same value the click below is expected to
        // log as "vol: 0.68".
        Assert.Equal(0.85f * 0.8f, source.volume, 4);

        var button = new GameObject("Button").AddComponent<ButtonSoundPlayer>();
        button.EventOnClick = AudioEvent.DropSlotError;
        // A null pointer event is passed; the button is expected to play from its EventOnClick
        // setting alone.
        button.OnPointerClick(null);
        Assert.True(source.isPlaying);
        Assert.Contains(Debug.Messages, m => m.text.Contains("clip: main_menu_error, vol: 0.68"));
        // Within 0.6 s the one-shot error clip is expected to have ended.
        Engine.RunFor(0.6f);
        Assert.False(source.isPlaying);

        AudioPlayer.PlaySoundForEvent(AudioEvent.SystemDatachunkHold, true);
        // A looping event gets its own second AudioSource, so index 1 is the loop and index 0
        // stays the one-shot source.
        AudioSource loop = player.GetComponents<AudioSource>()[1];
        Assert.Same(player.system_datachunk_hold, loop.clip);
        player.SetVolumeSetting(0.5f);
        // 0.85 × 0.5 = 0.425: the new setting replaces the 0.8 factor, and the source already
        // playing is updated too.
        Assert.Equal(0.425f, loop.volume, 4);
        Engine.RunFor(2.5f);
        Assert.True(loop.isPlaying);
        AudioPlayer.StopSoundForEvent(AudioEvent.SystemDatachunkHold);
        Engine.Frame();
        // Stopping the loop removes its extra source within a frame, leaving only the original
        // one.
        Assert.Single(player.GetComponents<AudioSource>());

        // The third argument asks for repeats; the loop below counts each rise of isPlaying over
        // 300 frames and expects exactly 3 starts.
        AudioPlayer.PlaySoundForEvent(AudioEvent.IngameMenuOpen, false, 3);
        AudioSource repeat = player.GetComponents<AudioSource>()[1];
        int starts = 0;
        bool wasPlaying = false;
        for (int i = 0; i < 300; i++)
        {
            if (repeat.isPlaying && !wasPlaying) starts++;
            wasPlaying = repeat.isPlaying;
            Engine.Frame();
        }
        Assert.Equal(3, starts);

        Debug.Messages.Clear();
        // An event whose clip was not among the three names given to Sound is expected to log an
        // error naming the event.
        AudioPlayer.PlaySoundForEvent(AudioEvent.ProfilerChangeStatus);
        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.text.Contains("ProfilerChangeStatus"));
    }

    [Fact]
    public void AtmoLoopsThenAStingerInterruptsAndTheAtmoReturns()
    {
        AudioListener.pause = false;
        var clips = new AudioClip[12];
        // Only two slots are filled; the others stay null. The checks below use clips[1] as the
        // AtmoDayOne slot.
        clips[(int)AtmoController.MusicPiece.AtmoDayOne] = Clip("day one", 10f);
        clips[(int)AtmoController.MusicPiece.StingerTension] = Clip("tension", 3f);
        AtmoController atmo = BuildAtmoController(clips);
        AudioSource first = atmo._atmoSources[0], second = atmo._atmoSources[1];

        atmo.PlayMusicPiece(AtmoController.MusicPiece.AtmoDayOne);
        Engine.RunFor(5.1f);
        Assert.Same(clips[1], first.clip);
        Assert.True(first.isPlaying);
        Assert.Equal(0.8f * 0.85f, first.volume, 3);
        // At 5.1 s only the first source has been loaded; the second gets the clip by 12.6 s, when
        // its turn comes.
        Assert.Null(second.clip);
        Engine.RunFor(7.5f);
        Assert.Same(clips[1], second.clip);

        atmo.PlayMusicPiece(AtmoController.MusicPiece.StingerTension);
        Engine.RunFor(2.6f);
        // The stinger pauses the listener and silences the atmo source while it plays at 0.8.
        Assert.True(AudioListener.pause);
        Assert.Equal(0f, first.volume);
        Assert.Same(clips[(int)AtmoController.MusicPiece.StingerTension], atmo._stingerOrDocumentAudioSource.clip);
        Assert.Equal(0.8f, atmo._stingerOrDocumentAudioSource.volume, 3);

        // 6.1 s more covers the rest of the 3 s stinger and its fades, after which the pause is
        // lifted.
        Engine.RunFor(3.5f + 2.6f);
        Assert.False(AudioListener.pause);
        Assert.False(atmo._stingerOrDocumentAudioSource.isPlaying);
        // After another 4.1 s the atmo has faded back to its full 0.68.
        Engine.RunFor(4.1f);
        Assert.Equal(AtmoController.MusicType.Atmo, atmo._currentMusicType);
        Assert.Equal(0.8f * 0.85f, first.volume, 3);
    }

    [Fact]
    public void AtmoMakesItsTwoSourcesItselfAndStartsEachLoopAtItsRestartTiming()
    {
        AudioListener.pause = false;
        var clips = new AudioClip[12];
        clips[1] = Clip("day one", 10f);
        AtmoController atmo = null;
        Engine.Build(() =>
        {
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            atmo = Atmo(clips);
            // An empty array makes the controller create both atmo sources itself during the next
            // frame.
            atmo._atmoSources = new AudioSource[0];
        });
        Engine.Frame();
        Assert.Equal(2, atmo._atmoSources.Length);
        AudioSource first = atmo._atmoSources[0];
        Assert.NotNull(first);

        // after the 2.5 s fade-out a loop starts every 8 s, the two sources taking turns: the
        // first at 2.5 and 18.5, the second at 10.5
        atmo.PlayMusicPiece(AtmoController.MusicPiece.AtmoDayOne);
        // The two checks bracket the first source's second start: idle at 17 s, playing again one
        // second later.
        Engine.RunFor(17f);
        Assert.False(first.isPlaying);
        Engine.RunFor(1f);
        Assert.True(first.isPlaying);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }

    [Fact]
    public void MainThemeStarterFadesTheAtmoOutAndTheThemeIn()
    {
        AudioListener.pause = false;
        var clips = new AudioClip[12];
        clips[1] = Clip("day one", 30f);
        AtmoController atmo = BuildAtmoController(clips);
        atmo.PlayMusicPiece(AtmoController.MusicPiece.AtmoDayOne);
        Engine.RunFor(5.1f);

        new GameObject("Starter").AddComponent<MainThemeStarter>();
        // At 1.4 s the theme has not started; by 4.1 s it plays and the atmo is silent.
        Engine.RunFor(1.4f);
        Assert.False(atmo._mainThemeAudioSource.isPlaying);
        Engine.RunFor(2.7f);
        Assert.True(atmo._mainThemeAudioSource.isPlaying);
        Assert.Equal(0f, atmo._atmoSources[0].volume);
        Engine.RunFor(2.6f);
        Assert.Equal(0.8f, atmo._mainThemeAudioSource.volume, 3);
        // With the theme at full 0.8 the controller reports no current music type, so the atmo
        // does not come back.
        Assert.Equal(AtmoController.MusicType.None, atmo._currentMusicType);
    }

    [Fact]
    public void DocumentMusicPlaysFromItsButtonAndGoesBackToTheAtmoWhenDoneOrStopped()
    {
        AudioListener.pause = false;
        var clips = new AudioClip[12];
        clips[1] = Clip("day one", 30f);
        AtmoController atmo = BuildAtmoController(clips);
        Website page = null;
        PlayClipButton play = null;
        StopClipButton stop = null;
        // Cursor and Cosmos objects are built with the page; the page is expected to find its play
        // button itself.
        Engine.Build(() =>
        {
            new GameObject("Cursor").AddComponent<CursorController>();
            new GameObject("Cosmos").AddComponent<Cosmos>();
            page = new GameObject("page").AddComponent<Website>();
            play = Add<PlayClipButton>("play", page.transform);
            play._musicClip = Clip("song", 4f);
            stop = Add<StopClipButton>("stop", page.transform);
            play._stopButton = stop;
        });
        atmo.PlayMusicPiece(AtmoController.MusicPiece.AtmoDayOne);
        Engine.RunFor(5.1f);
        Button playButton = play.GetComponent<Button>(), stopButton = stop.GetComponent<Button>();
        Assert.Same(play, page._playClipButton);
        Assert.False(stopButton.interactable);

        // A click swaps the buttons at once: play is disabled and stop enabled before any time
        // passes.
        playButton.onClick.Invoke();
        Assert.False(playButton.interactable);
        Assert.True(stopButton.interactable);
        Engine.RunFor(2.6f);
        AudioSource document = atmo._stingerOrDocumentAudioSource;
        Assert.Same(play._musicClip, document.clip);
        Assert.True(document.isPlaying);
        Assert.True(AudioListener.pause);
        Assert.Equal(0f, atmo._atmoSources[0].volume);
        // The 4 s song has ended by this point, and both buttons are back to their first state.
        Engine.RunFor(4.6f);
        Assert.True(playButton.interactable);
        Assert.False(stopButton.interactable);
        // After the fades the listener is unpaused and the atmo is back at 0.68.
        Engine.RunFor(2.6f + 4.1f);
        Assert.False(AudioListener.pause);
        Assert.Equal(0.8f * 0.85f, atmo._atmoSources[0].volume, 3);

        playButton.onClick.Invoke();
        Engine.RunFor(2.6f);
        // Stopping mid-song swaps the buttons back at once; the atmo type returns after the fade.
        stopButton.onClick.Invoke();
        Assert.True(playButton.interactable);
        Assert.False(stopButton.interactable);
        Engine.RunFor(2.6f);
        Assert.False(document.isPlaying);
        Assert.False(AudioListener.pause);
        Assert.Equal(AtmoController.MusicType.Atmo, atmo._currentMusicType);
        Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Exception);
    }

    [Fact]
    public void VoiceOverTimingsAreReadPerCallAndWord()
    {
        Directory.CreateDirectory(Path.Combine(HostSettings.DataPath, "Resources"));
        // A single call id 255 with three word timings; _keys and _values are parallel lists.
        File.WriteAllText(Path.Combine(HostSettings.DataPath, "Resources", "VoiceOverTimings.json"),
            "{\"_timings\":{\"_keys\":[255],\"_values\":[{\"_values\":[0.0,0.4,0.9]}]}}");
        bool hasTiming;
        Assert.Equal(0.4f, VoiceOverTimings.GetTiming(255, 1, out hasTiming));
        Assert.True(hasTiming);
        // Word 3 is past the three stored timings, so the result is 0 with no timing.
        Assert.Equal(0f, VoiceOverTimings.GetTiming(255, 3, out hasTiming));
        Assert.False(hasTiming);
        // An unknown call id gives no timing and logs an error quoting the id.
        VoiceOverTimings.GetTiming(7, 0, out hasTiming);
        Assert.False(hasTiming);
        Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.text.Contains("'7'"));
    }
}
