/*
 * Shows an Image fill bar for a scene load: it fades in, tracks the AsyncOperation's progress,
 * fills the remainder at one unit per second and then fades out. Both coroutines are hosted by
 * ApplicationManager.Reader rather than by this component.
 */
using UnityEngine;
using System.Collections;
using Orwell.Applications;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AssetLoadingBar : MonoBehaviour 
{
	private Image mImage;
	public bool IsActive = false;
	public float FadeInOutTime = 0.3f;

	/// <summary>
	/// Starts fully transparent so the bar stays hidden until ShowLoadingBar fades it in.
	/// </summary>
	private void Start()
	{
		mImage = GetComponent<Image>();
		Color c = mImage.color;
		c.a = 0;
		mImage.color = c;
	}



	/// <summary>
	/// Only gets the next scene to load. So assume a new scene is being loaded.
	/// </summary>
	public void ShowLoadingBar(AsyncOperation op)
	{
		if(op == null)
			return;

		IsActive = true;
		ApplicationManager.Reader.StartCoroutine(ShowLoadingProcess(op));
		ApplicationManager.Reader.StartCoroutine(FadeIn(true, FadeInOutTime));
	}

	private IEnumerator ShowLoadingProcess(AsyncOperation op)
	{
		//First the async assets
		while (op != null && !op.isDone)
		{
			mImage.fillAmount = op.progress;
			yield return null;
		}
		
		//then the sync assets
		float i = mImage.fillAmount;
		// If progress stops at 0.9 when the operation ends, adding deltaTime fills the last 0.1 in
		// about 0.1 seconds.
		while(i < 1)
		{
			i+= Time.deltaTime;
			mImage.fillAmount = i;
			yield return null;
		}
		mImage.fillAmount = 1;

		IsActive = false;
		yield return ApplicationManager.Reader.StartCoroutine(FadeIn(false, FadeInOutTime));
	}

	private IEnumerator FadeIn(bool fadeIn, float time)
	{
		float i = 0;
		float rate = 1/time;
		Color targetC = mImage.color;

		switch (fadeIn)
		{
			case true:
				targetC.a = 1;
				break;
			case false:
				targetC.a = 0;
				break;
		}
		
		while(i < 1)
		{
			// Lerping from the current colour by a rising factor eases the alpha, reaching the
			// target after about time seconds; the assignment after the loop then sets it exactly.
			mImage.color = Color.Lerp(mImage.color, targetC, i);
			i += rate * Time.deltaTime;
			yield return null;
		}
		mImage.color = targetC;
	}
}
