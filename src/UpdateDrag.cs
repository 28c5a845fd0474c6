using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Update drag. Used in update drop, allowing the user to drag and drop updates.
/// </summary>
public class UpdateDrag : MonoBehaviour
{
    /// <summary>
    /// Gets the update profile state identifier.
    /// </summary>
    /// <value>The update profile state identifier.</value>
    public long UpdateProfileStateId {
        get {
            return _updateProfileStateId;
        }
        set {
            _updateProfileStateId = value;
        }
    }
    /// <summary>
    /// The identifier of the profile state, which is contained in this update drag.
    /// </summary>
    long _updateProfileStateId;

    /// <summary>
    /// Gets or sets the update text.
    /// </summary>
    /// <value>The update text.</value>
    public string UpdateText { get; set; }

    [SerializeField]
    List<Selectable>    _backgroundBoxes;
    /// <summary>
    /// This separate count follows additions through AddBackgroundBox, and removal loops up to it
    /// instead of the list size.
    /// </summary>
    int                 _backgroundBoxesCount;


    /// <summary>
    /// Adds a background box.
    /// </summary>
    /// <returns>The background box.</returns>
    /// <param name="s">Selectable.</param>
    public int AddBackgroundBox(Selectable s)
    {
        if (_backgroundBoxes == null)
            _backgroundBoxes = new List<Selectable>();
        _backgroundBoxes.Add(s);

        // Returns the index the new box was given, counting from 0.
        return _backgroundBoxesCount++;
    }

    /// <summary>
    /// Removes all background boxes.
    /// </summary>
    public void RemoveAllBackgroundBoxes()
    {
        for (int i = 0; i < _backgroundBoxesCount; i++)
        {
            // Destroy is deferred to the end of the frame, so the objects stay alive briefly after
            // the list is cleared.
            GameObject.Destroy(_backgroundBoxes[i].gameObject);
        }
        _backgroundBoxes.Clear();
        _backgroundBoxesCount = 0;
    }
		
    /// <summary>
    /// Shows the background boxes.
    /// </summary>
    /// <param name="b">If set to <c>true</c> b.</param>
    /// <param name="instantly">If set to <c>true</c> instantly.</param>
    public void ShowBackgroundBoxes(bool b, bool instantly = false)
    {
        if (b)
        {
            // Boxes are activated before the animation runs, and hiding leaves them active while
            // the reverse animation plays.
            for (int i = 0; i < _backgroundBoxes.Count; i++)
            {
                _backgroundBoxes[i].gameObject.SetActive(b);
            }
            ShowDiscoveryAnimation(false, instantly);
        }
        else
        {
            ShowDiscoveryAnimation(true, instantly);
        }
    }
		
    /// <summary>
    /// Launchs the animations for various background buttons. Top down, left right animations.
    /// </summary>
    /// <param name="reverse">If set to <c>true</c> reverse.</param>
    /// <param name="instantly">If set to <c>true</c> instantly.</param>
    protected void ShowDiscoveryAnimation(bool reverse, bool instantly = false)
    {
        // Initialize individual animation for each text.
        for (int i = 0; i < _backgroundBoxes.Count; i++)
        {
            GameObject backgroundBox = _backgroundBoxes[i].gameObject;
            ChunkBoxDiscoveryAnimation chunkBoxDiscoveryAnimation = backgroundBox.GetComponent<ChunkBoxDiscoveryAnimation>();
            if (chunkBoxDiscoveryAnimation == null)
            {
                // A reversed animation expects an existing component, so the first call on a box
                // should show rather than hide.
                if (reverse) Debug.LogError("error: you are starting with a reversed animation."); // must be the first time it is called
                chunkBoxDiscoveryAnimation = backgroundBox.AddComponent<ChunkBoxDiscoveryAnimation>();
            }
            chunkBoxDiscoveryAnimation.LaunchAnimation(reverse, instantly);
        }
    }
}
