/*
 * Plays the intro video once its own scene becomes the active scene, routing the video's audio
 * through this object's AudioSource at the saved volume. The canvas starts transparent and fades
 * in after a short pause. Any key then shows a skip hint, while ESC or the video's end starts a
 * single stop sequence guarded by _stopped. That sequence fades the canvas out, stops the video,
 * shows a loading screen when one exists, activates the game scene and then unloads the intro
 * scene.
 */
using System.Collections;
using Orwell.Saving;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class IntroPlayer : MonoBehaviour
{
	public RawImage _videoCanvas;

	public WebGLMovieTexturePlayer AnimationWebGL;
	public VideoPlayer _vPlayer;

	public GameObject _skipLabel;
	public float _skipLabelDisplayDuration;
	public bool _loadAsync = true;
	private float _keyPressTime;
	private AudioSource _audio;
	private AsyncOperation _async;

	private bool _initialized, _stopped;


    void Awake()
    {
		// Subscribed here and removed in OnDestroy, so scene changes reach this object only while
		// it exists.
		SceneManager.activeSceneChanged += Initialize;
		HideCanvas();
    }

	private void HideCanvas()
	{
		// A zero-length cross-fade makes the image transparent at once, so enabling it shows
		// nothing until FadeCanvasIn runs.
		_videoCanvas.CrossFadeAlpha(0f, 0f, false);
		_videoCanvas.enabled = true;
	}

	private void FadeCanvasIn()
	{
		_videoCanvas.CrossFadeAlpha(1f, 1f, false);
	}

	private void FadeCanvasOut()
	{
		_videoCanvas.CrossFadeAlpha(0f, 0.3f, false);
	}

	private void StopVideo()
	{
		_vPlayer.Stop();
	}

	void OnDestroy()
	{
		SceneManager.activeSceneChanged -= Initialize;
	}

	private void Initialize(Scene previousScene, Scene newScene)
	{
		if (newScene != gameObject.scene)
		{
			return;
		}

		StartCoroutine(Initialize());
	}

	private void InitializeNonWebGL()
	{
		_audio = GetComponent<AudioSource>();
		_audio.volume = SettingsHandler.GetSavedSoundVolume();

		_vPlayer.EnableAudioTrack(0, true);
		_vPlayer.SetTargetAudioSource(0, _audio);
		_vPlayer.frame = 0;
		_vPlayer.Play();
		_audio.Play();

		// Do not loop
		_vPlayer.loopPointReached += StopMovieAndLoadGame;
	}

	private IEnumerator Initialize()
	{
		InitializeNonWebGL();

		Cursor.visible = false;

		_skipLabel.SetActive(false);

		Debug.Log("IntroPlayer.Start()");

		if (AtmoController.GetInstance() != null)
		{
			AtmoController.GetInstance().FadeMainTheme(false);
		}

		// The 0.3 second pause lets playback start before the one-second fade-in, and Update
		// ignores input until _initialized is set after it.
		yield return new WaitForSeconds(0.3f);

		FadeCanvasIn();
		_initialized = true;
	}

	private void StopMovieAndLoadGame(VideoPlayer v)
	{
		Debug.LogError("end of video reached");
		// ESC may have started the stop routine already while the video played on to its end.
		if (_stopped)
		{
			return;
		}

		StartCoroutine(StopMovieAndLoadGameRoutine());
	}

	public void StopMovieAndLoadGame()
	{
		StopMovieAndLoadGame(null);
	}

	void Update()
	{
		if (_stopped)
		{
			return;
		}

		if (_initialized && IsVideoPlaying())
		{
			if(InputManager.GetESCKeyDown())
			{
				StartCoroutine(StopMovieAndLoadGameRoutine());
			}
			else if (Input.anyKeyDown)
			{
				StartCoroutine(ShowSkipLabelBriefly());
			}
		}
	}

	private bool IsVideoPlaying()
	{
		return _vPlayer.isPlaying;
	}

	private IEnumerator ShowSkipLabelBriefly()
	{
		// Each key press restarts the timestamp, so older coroutines see less than the full
		// duration elapsed and leave the label shown; with duration 2 and presses at 0 and 1.5
		// seconds, the first wakes at 2 with 0.5 elapsed and the second hides the label at 3.5.
		_keyPressTime = Time.time;

		_skipLabel.SetActive(true);

		yield return new WaitForSeconds(_skipLabelDisplayDuration);

		if (Time.time - _keyPressTime >= _skipLabelDisplayDuration)
		{
			_skipLabel.SetActive(false);
		}
	}

	private IEnumerator StopMovieAndLoadGameRoutine()
	{
		// Set first so Update stops reacting and a later end-of-video event cannot start this
		// routine again.
		_stopped = true;

		FadeCanvasOut();

		// Matches the 0.3 second fade so the video is stopped only once it is invisible.
		yield return new WaitForSeconds(0.3f);

		StopVideo();

		Cursor.visible = true;

		StartCoroutine(ShowLoadingScreenAndActivateGameScene());
	}

	private IEnumerator ShowLoadingScreenAndActivateGameScene()
	{
		if (FullscreenLoadingScreen.Instance != null)
		{
			FullscreenLoadingScreen.Instance.Show(0f, null, null);
		}

		yield return new WaitForSeconds(1f);

		Debug.LogWarning("ShowLoadingScreenAndActivateGameScene");

		// The game scene is activated before the loading screen tracks its load operation; the
		// intro scene is unloaded only in the completion callback, or once the game scene is loaded
		// when there is no loading screen.
		GameSceneLoader.Instance.ActivateGameScene();

		if (FullscreenLoadingScreen.Instance == null)
		{
			yield return GameSceneLoader.LoadingGameSceneOperation;
			GameSceneManager.UnloadScene(GameSceneManager.GameScenes.Intro);
			yield break;
		}

		FullscreenLoadingScreen.Instance.Show(1.5f, GameSceneLoader.LoadingGameSceneOperation, delegate()
		{
			// Unload Intro scene
			GameSceneManager.UnloadScene(GameSceneManager.GameScenes.Intro);
		});
	}
}
