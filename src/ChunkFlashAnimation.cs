/*
 * Makes a Selectable flash by raising its ColorBlock colorMultiplier to FLASH_MULTIPLIER over
 * NormalToFlashTime, then lowering it to 1 over FlashToNormalTime, then waiting FlashFrequency
 * seconds before the next flash. With the defaults, one cycle takes about 3 + 0.1 + 4 = 7.1
 * seconds. _toFlashDone marks which of the two legs Update is on.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(Selectable))]
public class ChunkFlashAnimation : MonoBehaviour 
{
	private bool PerformingLerp;
	public float FlashFrequency = 3f;
	public float FlashToNormalTime = 4f;
	public float FLASH_MULTIPLIER = 1.3f;
	private static readonly float NORMAL_MULTIPLIER = 1.0f;
	public static float NormalToFlashTime = 0.1f;

    public bool PerformAnimation = true;
		
	private Selectable _selectable;
	private float _toMultiplier;
	private float _time, _i, _rate, _lastTimeStamp;
	
	private bool _toFlashDone;
	
	void Awake()
	{
		_selectable = GetComponent<Selectable>();
	}
	
	void OnEnable()
	{
		_lastTimeStamp = Time.time;
	}
	
	void OnDisable()
	{
		PerformingLerp = false;
		_i = 0f;
		_toFlashDone = false;
		// Leaves the item at its normal brightness if it is disabled mid-flash, and the next flash
		// starts from its beginning.
		SetSelectableColorMultiplier(NORMAL_MULTIPLIER);
	}
	
	void Update () 
	{
		// The wait is measured from the end of the previous flash or from when the component was
		// enabled.
		if(PerformAnimation && !PerformingLerp && Time.time >= _lastTimeStamp + FlashFrequency)
		{
			_time = NormalToFlashTime;
			_rate = 1f / _time;
			_toMultiplier = FLASH_MULTIPLIER;
			PerformingLerp = true;	
		}
		
		if(PerformingLerp)
		{
			if(_i < 1.0f)
			{
				_i += Time.deltaTime * _rate;
				// Lerping from the current multiplier makes each leg ease out.
				SetSelectableColorMultiplier(Mathf.Lerp(_selectable.colors.colorMultiplier, _toMultiplier, _i));
			}
			else
			{
				if(!_toFlashDone)
				{
					_i = 0;
					_time = FlashToNormalTime;
					_rate = 1 / _time;
					_toMultiplier = NORMAL_MULTIPLIER;
					_toFlashDone = true;
				}
				else
				{
					_i = 0f;
					_lastTimeStamp = Time.time;
					_toFlashDone = false;
					PerformingLerp = false;
				}
			}
		}
	}
	
	void SetSelectableNormalColor(Color color)
	{
		ColorBlock cb = _selectable.colors;
		cb.normalColor = color;
		_selectable.colors = cb;
	}
	
	void SetSelectableColorMultiplier(float value)
	{
		// ColorBlock is a struct, so it is copied, changed and assigned back.
		ColorBlock cb = _selectable.colors;
		cb.colorMultiplier = value;
		_selectable.colors = cb;
	}	
}
