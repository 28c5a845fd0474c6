/*
 * Pops a UI element on launch: its size is set to the given image size, eased to its original size
 * plus 15 in each dimension over FirstLerpTime, then eased back to the original over
 * SecondLerpTime, after which the component destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageDiscoveryAnimation : MonoBehaviour 
{
	Vector2 _origSize;
	Vector2 _imageSize;
	Vector2 _firstSize;
	Vector2 _lerpSize;
	
	float _time;
	float _rate;
	float _i;
	
	bool _firstLerpDone;
	bool _secondLerpDone;
	public static float FirstLerpTime = 0.4f;
	public static float SecondLerpTime = 0.2f;
	
	public bool PerformingSizeLerp{get;private set;}
	
	// Update is called once per frame
	void Update () 
	{
		if(PerformingSizeLerp)
		{
			if(_i < 1)
			{
				_i += Time.deltaTime * _rate;
				
				GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(GetComponent<RectTransform>().sizeDelta, _lerpSize, _i);
			}
			else
			{
				if(!_firstLerpDone)
				{
					_i = 0;
					_lerpSize = _origSize;
					_time = SecondLerpTime;
					_rate = 1 / _time;
					_firstLerpDone = true;
				}
				else
				{
					EndAnimation();
				}
			}
		}		
	}
	
	void EndAnimation()
	{
		PerformingSizeLerp = false;
		Destroy(this);
	}
	
	public void LaunchAnimation(Vector2 imageSize)
	{
		_time = FirstLerpTime;
		_rate = 1 / _time;
		_origSize = GetComponent<RectTransform>().sizeDelta;
		_imageSize = imageSize;
		// For example, an original size of 100 by 50 first grows toward 115 by 65.
		_firstSize = _origSize + new Vector2(15,15);
		_lerpSize = _firstSize;
		GetComponent<RectTransform>().sizeDelta = _imageSize;
		_i = 0;
		_firstLerpDone = false;
		PerformingSizeLerp = true;
	}
	
	void OnDisable () 
	{
		if(PerformingSizeLerp)
		{
			// Disabling mid-animation restores the original size and removes the component.
			GetComponent<RectTransform>().sizeDelta = _origSize;			
			Destroy(this);
		}
	}
}
