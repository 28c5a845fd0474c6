/*
 * Plays a timed slideshow on one Image: for each entry it waits that entry's delay, shows its
 * sprite, plays its sound if one is set and optionally fades the image in. Pressing Escape sets an
 * abort flag that the loop checks before each entry. The image is then hidden after a three-second
 * hold, or at once when aborted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Image))]
public class SpriteSequence : MonoBehaviour
{
    public List<Sprite> _sprites;
    public List<float> _delaySecondsBeforeShowing;
    public List<AudioClip> _sounds;
    public List<float> _fadeInSeconds;
    public bool _disableImageWhenDone = true;
    private bool _abort;
    Image _image;
    private AudioSource _audio;

    void Awake()
    {
        _audio = this.GetComponent<AudioSource>();
    }

    public IEnumerator StartSequence()
    {
        _abort = false;
        _image = this.GetComponent<Image>();
        _image.enabled = true;
        // Sets the parent Canvas sorting order to 5000 so the sequence draws above canvases with
        // lower orders.
        this.gameObject.GetComponentInParent<Canvas>().sortingOrder = 5000;
        if (_image == null)
        {
            yield break;
        }

        // Sprites, delays and sounds must have equal counts. Fade times may be shorter or missing,
        // and a zero fade time means no fade for that entry.
        if (_sprites.Count != _delaySecondsBeforeShowing.Count || _delaySecondsBeforeShowing.Count != _sounds.Count)
        {
            Debug.LogWarning("SpriteSequence: _sprites.Count != _delaySeconds.Count or _delaySecondsBeforeShowing.Count != _sounds.Count, aborting.");
            yield break;
        }
        for (int i = 0; i < _sprites.Count; i++)
        {
            // The abort is noticed only between entries, so a delay that is already running still
            // finishes first.
            if (_abort)
            {
                break;
            }
            yield return new WaitForSeconds(_delaySecondsBeforeShowing[i]);
            _image.sprite = _sprites[i];
            if (_sounds[i] != null)
            {
                _audio.clip = _sounds[i];
                _audio.Play();
            }
            if (_fadeInSeconds != null && i < _fadeInSeconds.Count && _fadeInSeconds[i] != 0)
            {
                _image.canvasRenderer.SetAlpha(0);
                _image.CrossFadeAlpha(1, _fadeInSeconds[i], false);
            }
        }
        if (_disableImageWhenDone)
        {
            if(!_abort)
            {
                yield return new WaitForSeconds(3);
            }            
            _image.enabled = false;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            _abort = true;
        }
    }

}
