/*
 * Waits one frame, then has the shared main menu loader activate its scene.
 */
using UnityEngine;
using System.Collections;

public class LoadMainMenu : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;

		LoadAndActivateMainMenuScene();
	}

	private void LoadAndActivateMainMenuScene()
	{
		MainMenuSceneLoader.Instance.ActivateMainMenuScene();
		// The loader's coroutine runs on this component.
		StartCoroutine(MainMenuSceneLoader.Instance.WaitForMainMenuSceneLoadedAndUpdated());
	}
}
