/*
 * Animates a UI box's width open from zero to its captured original width, or closed to zero and
 * then deactivated, over a random 0.5 to 1.5 seconds. Initialize records the original size and
 * normal color and collapses the width. LaunchAnimation picks the target, and Update steps the
 * lerp. When the lerp ends, ResetSiblingColors waits for every box of the same chunk to finish
 * before restoring their colors and removing their animation components.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ChunkBoxDiscoveryAnimation : MonoBehaviour 
{
	public RectTransform _rect;
	Vector2 _origWidth;
	Vector2 _targetVector;
	public bool PerformingWidthLerp;
	float _time;
	float _rate;
	float _i;
	
	Selectable _selectable;
	Color _normalColor;
	public TextDataChunk Chunk;
    bool _initialized;

    public bool _reverse;

    void Start()
	{
        if (!_initialized)
            Initialize();

	}

    void Initialize()
    {
        _i = 0f;
        _rect = GetComponent<RectTransform>();
        _origWidth = _rect.sizeDelta;
        // Collapsing here makes the first open animation start from zero width.
        _rect.sizeDelta = new Vector2(0f, _rect.sizeDelta.y);
        _selectable = GetComponent<Selectable>();
        ColorBlock tempCB = _selectable.colors;
        _normalColor = tempCB.normalColor;
        _initialized = true;
    }
	
	/// <summary>
	/// If the box was disables we reset its size.
	/// </summary>
	void OnDisable () 
	{
		if(PerformingWidthLerp)
		{
			_rect.sizeDelta = _targetVector;
			AnimationEnded();			
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(PerformingWidthLerp)
		{
			if(_i < 1)
			{
				_i += Time.deltaTime * _rate;			
				// Lerping from the current size with a growing factor eases out, and once _i
				// passes 1 the clamped lerp lands exactly on the target.
				_rect.sizeDelta = Vector2.Lerp(_rect.sizeDelta, _targetVector, _i);
			}
			else
			{
                if (_reverse)
                    this.gameObject.SetActive(false);
				AnimationEnded();
			}		
		}
	}
	
	//When the animation ended we let our siblings know that we may animate our color.
	void AnimationEnded()
	{
		PerformingWidthLerp = false;
		if(gameObject.activeInHierarchy && Chunk != null)
		{
			StartCoroutine(ResetSiblingColors());
		}
	}
	
	public IEnumerator ResetSiblingColors()
	{
		//Wait until everyone is in the same situation as us.
		for (int i = 0; i < Chunk.BackgroundButtons.Count; i++) 
        {
            var boxAnimation = Chunk.BackgroundButtons[i].GetComponent<ChunkBoxDiscoveryAnimation>();
            while(boxAnimation.PerformingWidthLerp)
                yield return null;
		}

        for (int i = 0; i < Chunk.BackgroundButtons.Count; i++)
        {
            var boxAnimation = Chunk.BackgroundButtons[i].GetComponent<ChunkBoxDiscoveryAnimation>();
            boxAnimation.ResetColor();
            Destroy(boxAnimation);
        }
	}
	
	public void ResetColor()
	{
		// Chunks already inserted into the profile keep their current color.
		if(Chunk.WasInsertedIntoProfile)
			return;

		ColorBlock tempCB = _selectable.colors;
		tempCB.normalColor = _normalColor;
		_selectable.colors = tempCB;
	}
	
	public void LaunchAnimation(bool reverse = false, bool instant = false)
	{
        if (!_initialized)
            Initialize();
        else if (reverse == _reverse)
            return;
        _reverse = reverse;
		_targetVector = (reverse) ? new Vector2(0,_origWidth.y) : _origWidth;
        if (!instant)
        {
            _i = 0;
            _time = Random.Range(0.5f, 1.5f);
            // For example, a 0.8 s duration gives a rate of 1.25 per second.
            _rate = 1 / _time;
            PerformingWidthLerp = true;
        }
        else
        {
            _rect.sizeDelta = _targetVector;
            if(_reverse)
                this.gameObject.SetActive(false);
        }
	}
}
