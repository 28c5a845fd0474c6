using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Orwell.Applications;

/// <summary>
/// A typical text chunk can be discovered by looking at various text sources or after a specific ingame event has occured.
/// The user can unlock it by double clicking or inserting it into his profile.
/// </summary>
[Serializable]
public class TextDataChunk : DataChunk
{
    /// <summary>
    /// Gets various info about the components attached to a text chunk.
    /// </summary>
    /// <value>The info regarding the text within textmeshpro.</value>
    Nullable<TMP_LinkInfo> LinkInfo
    {
        get
        {
            // The link info is searched for on each access, since the text may be laid out again
            // (the player's name is filled in later) and older indices would then be stale.
            return ChunkBoxDrawing.FindLinkInfo(Id, TextComponent);
        }
    }

    /// <summary>
    /// Gets or sets the background buttons, which create a kind of outline around a chunk.
    /// </summary>
    /// <value>The background buttons.</value>
    public List<Selectable> BackgroundButtons
    {
        get
        {
            if (_backgroundButtons == null)
                _backgroundButtons = new List<Selectable>();

            return _backgroundButtons;
        }

    }

    /// <summary>
    /// Gets the textmeshpro component.
    /// </summary>
    /// <value>The text component.</value>
    TextMeshProUGUI TextComponent
    {
        get
        {
            if (_textComponent == null)
                _textComponent = GetComponent<TextMeshProUGUI>();
            return _textComponent;
        }
    }

    /// <summary>
    /// Gets the GUID transformed to an hash code.
    /// </summary>
    /// <value>The identifier hash.</value>
    public int IdHash
    {
        get
        {
            // Zero means not yet computed, so an id whose hash really is 0 is hashed again on
            // every access.
            if (_idHash == 0)
                _idHash = TMP_TextUtilities.GetSimpleHashCode(Id);

            return _idHash;
        }
    }

    /// <summary>
    /// Gets the default color of text components.
    /// </summary>
    /// <value>The default color of the text.</value>
    string DefaultTextColor
    {
        get { 
            // The default colour is taken from the component's colour at first use and cached, so
            // later changes to the component colour are not picked up.
            if (string.IsNullOrEmpty(_defaultTextColor))
                _defaultTextColor = ColorExtension.ColorToHex((Color32)TextComponent.color);
            
            return _defaultTextColor;
        }
    }

    /// <summary>
    /// Unity Start initialization.
    /// </summary>
    void Start()
    {
        // Every background box is given a ChunkFlashAnimation before colours are applied, because
        // GetFlashAnimator expects one on each box.
        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            // Check for the correct flashing script in the background button
            GameObject backgroundBox = BackgroundButtons[i].gameObject;
            if (!backgroundBox.GetComponent<ChunkFlashAnimation>())
                backgroundBox.AddComponent<ChunkFlashAnimation>();

        }

        ForceUpdateColors();
    }

    /// <summary>
    /// Gets the flash animation components of the background chunk boxes.
    /// </summary>
    /// <returns>The flash animator.</returns>
    public override List<ChunkFlashAnimation> GetFlashAnimator()
    {
        List<ChunkFlashAnimation> animations = new List<ChunkFlashAnimation>();

        // This loop reads the field directly, so it throws if no boxes were ever serialized or
        // fetched through BackgroundButtons.
        for (var i = 0; i < _backgroundButtons.Count; i++)
        {
            animations.Add(_backgroundButtons[i].GetComponent<ChunkFlashAnimation>());
        }

        return animations;
    }
		
    /// <summary>
    /// Once the CosmosApp has found this chunk's data, it will call this.
    /// </summary>
    public override void Initialize()
    {
        // The boxes are hidden before base initialisation so that undiscovered chunks start
        // without an outline.
        ShowBackgroundBoxes(false);
        base.Initialize();
    }

    /// <summary>
    /// Update if is currently hovered by cursor.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // Hover is polled every frame, because the text area can be entered while the cursor is
        // over a different link in the same text.
        if (WasDiscovered && _isHoveringTextOrImageArea) 
        {
            // Check if still hovering
            if (IsChunkHovered())
            {
                if (!_hoverCursorSet) {
                    DoPointerEnter();
                }
            }
            else
            {
                if (_hoverCursorSet) {
                    DoPointerExit();
                }
            }
        }
    }

    /// <summary>
    /// When the chunk is initially discovered, this is called to start a cute little animation.
    /// </summary>
    protected override void ShowDiscoveryAnimation()
    {
        // Initialize individual animation for each text.
        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            GameObject backgroundBox = BackgroundButtons[i].gameObject;

            // A new animation component is added on every discovery, so repeated calls stack
            // several components on the same box.
            ChunkBoxDiscoveryAnimation chunkBoxDiscoveryAnimation = backgroundBox.AddComponent<ChunkBoxDiscoveryAnimation>();
            chunkBoxDiscoveryAnimation.Chunk = this;
            chunkBoxDiscoveryAnimation.LaunchAnimation(false, false);
        }

        // Chunks already in a profile should not flash, so their flash animators are switched off
        // once the discovery animation starts.
        if (WasInsertedIntoProfile)
        {
            List<ChunkFlashAnimation> animators = GetFlashAnimator();
            foreach (ChunkFlashAnimation animator in animators)
                animator.enabled = false;
        }
    }

    /// <summary>
    /// When an item chunk is clicked in the item inspector, this is called.
    /// </summary>
    protected override IEnumerator ShowOpenInToolAnimation()
    {
        // Four waits of DISCOVERY_ANIMATION_TIME make the outline blink off, on, off and on, and
        // it ends visible.
        yield return new WaitForSeconds(DISCOVERY_ANIMATION_TIME);
        ShowBackgroundBoxes(false);
        yield return new WaitForSeconds(DISCOVERY_ANIMATION_TIME);
        ShowBackgroundBoxes(true);
        yield return new WaitForSeconds(DISCOVERY_ANIMATION_TIME);
        ShowBackgroundBoxes(false);
        yield return new WaitForSeconds(DISCOVERY_ANIMATION_TIME);
        ShowBackgroundBoxes(true);
    }

    /// <summary>
    /// Flags the chunk as discovered. Will call appropriate animation, message within OS and reveal bookmark in OnlinePresence.
    /// </summary>
    public override void FlagChunkAsDiscovered(bool unblockInteractions = true)
    {
        base.FlagChunkAsDiscovered(unblockInteractions);
        ShowBackgroundBoxes(true);
    }

    /// <summary>
    /// Gets the rectangular transform covering the outer most chunk box.
    /// </summary>
    /// <returns>The chunk rect.</returns>
    public override RectTransform GetChunkRect()
    {
        if (BackgroundButtons.Count == 0)
        {
            // With no boxes, the chunk's own rect is returned as a fallback so callers still get a
            // usable rect.
            Debug.LogError("There are no Background boxes created, but you are asking for their RectTransform!");
            return this.transform as RectTransform;
        }
        // The last box in the list is used as the outermost box.
        return BackgroundButtons[BackgroundButtons.Count - 1].transform as RectTransform; // last background button (order of children)
    }

    /// <summary>
    /// Gets the screen coordinates of each background button
    /// </summary>
    /// <returns>The chunk bounds.</returns>
    public override Vector2[] GetChunkBounds()
    {
        int _numberBackgroundButtons = BackgroundButtons.Count;
        // Each box contributes four corners in the order topLeft, bottomLeft, bottomRight,
        // topRight, so 3 boxes give 12 points.
        Vector2[] result = new Vector2[_numberBackgroundButtons * 4];

        for (int i = 0; i < _numberBackgroundButtons; ++i)
        {
            // http://forum.unity3d.com/threads/convert-itransform-position-to-canvas-position.276001/
            var rectTransform = BackgroundButtons[i].transform as RectTransform;
            Vector2 bottomLeft = rectTransform.position;
            // Sizes are scaled by the tooltip's current canvas scale factors and the local scale,
            // so that they match screen coordinates.
            Vector2 bottomRight = new Vector2(bottomLeft.x + rectTransform.sizeDelta.x * ToolTip.Instance.currentXScaleFactor * rectTransform.localScale.x, bottomLeft.y);
            // The second corner lies below the box position, because its height is subtracted from
            // y.
            Vector2 topLeft = new Vector2(bottomLeft.x, bottomLeft.y - rectTransform.sizeDelta.y * ToolTip.Instance.currentYScaleFactor * rectTransform.localScale.y);
            Vector2 topRight = new Vector2(bottomRight.x, topLeft.y);
            result[i * 4] = topLeft;
            result[i * 4 + 1] = bottomLeft;
            result[i * 4 + 2] = bottomRight;
            result[i * 4 + 3] = topRight;
        }

        return result;
    }

    /// <summary>
    /// Determines whether this instance is there another unlocked chunk in the same profile.
    /// </summary>
    /// <returns><c>true</c> if there is another unlocked chunk the same profile; otherwise, <c>false</c>.</returns>
    protected override bool IsThereAnotherUnlockedChunkUI()
    {
        // Inactive children are searched as well, and this chunk counts too if it is itself
        // unlocked.
        TextDataChunk[] a = GetComponentsInChildren<TextDataChunk>(true);
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i]._chunkUIUnlocked)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Used in editor, when a chunk is assigned to a profile and locked.
    /// </summary>
    public void SetInitialColors()
    {
        SetTextColor(DefaultTextColor);
    }

    /// <summary>
    /// Sets the color of the text, based on a various factors. Identical to other text chunks in the profile leads to inactive.
    /// Already known chunks also set it to inactive. Set to inactive chunks are colored accordingly.
    /// </summary>
    /// <param name="colorHex">Color hex.</param>
    void SetTextColor(string colorHex)
    {
        // Improve efficiency by accessing link info at most once.
        Nullable<TMP_LinkInfo> linkInfo = LinkInfo;
        if (linkInfo != null)
        {
            // In order to edit text, the vertices array (containing the displayed text) needs to change and the updated mesh
            // needs to be purposefully flaggedas changed via TextMeshPro.UpdateVertexData().
            // This takes care of syncing with unity's own UI component.
            // Colors are encoded in the first 8 characters (ffffffff). We change the rgb values but leave alpha alone
            // Note that colors are also automatically applied to the meshed with ColorChanges enabled in the Canvas itself,
            // but for animation efficiency we manage color more manually.

            // 6 = length of "<link=" + " "
            // 1 = length of \"
            // 10 = length i.e. value of "<#"
            // index start where the actual hex is located within the text. 
            int startValueIndex = linkInfo.Value.linkIdFirstCharacterIndex + linkInfo.Value.linkIdLength + 1 + 1 + 1 + 1 + 6;

            string modifiableText = TextComponent.text; // workaround, because TMP does not seem to like text changes during runtime. 
            // Exactly six characters are replaced, so colorHex must be six hex digits without
            // alpha.
            modifiableText = modifiableText.Remove(startValueIndex, 6);
            modifiableText = modifiableText.Insert(startValueIndex, colorHex);
            // The text is assigned back as a whole and the mesh rebuilt, so the new colour shows
            // in the same frame.
            TextComponent.text = modifiableText;
            TextComponent.ForceMeshUpdate();
        }
        else
        {
            Debug.LogWarning("UpdateColors: Couldn't get link id within text. This is most likely a TMP related issue.");
        }

    }

    /// <summary>
    /// Evaluates if background buttons should be on or off.
    /// </summary>
    /// <param name="force">If set to <c>true</c> force.</param>
    public override void UpdateColors(bool force = false)
    {
        // Updates run only for discovered chunks whose colours were marked dirty, unless force is
        // set.
        if (!force && (!_colorsDirty || !WasDiscovered))
            return; // nothing to do

        string textColor = null;

        // Handle simulation results
        // enable background buttons of all chunks, no exceptions
        if (_chunkUIUnlocked)
        {
            var colors = GetColorBlock();

            // Handle inactive case
            if (WasInsertedIntoProfile
                || InactiveDueToInsertingOtherConflictingChunk
                || AlreadyHasMorePreciseData)
            {
                textColor = DefaultTextColor;
            }
            else if (IsIgnored)
            {
                textColor = IGNORE_COLOR_HEX;
            }
            else
            {
                textColor = NORMAL_COLOR_HEX;
            }

            SetBackgroundColor(colors);
        }
        else
        {
            // top of else has no color initalized, init with default
            textColor = DefaultTextColor;
        }

        SetTextColor(textColor);
        _colorsDirty = false; // done an update, not dirty anymore
    }

    public override void Lock()
    {
        // The boxes are hidden before the base lock so that the animation state stays in the right
        // place, and colours are reset afterwards without marking the chunk as discovered.
        ShowBackgroundBoxes(false); // yes, use of ShowMethod, cause of right place in animation.
        base.Lock();
        SetInitialColors(); // updateColors has to be called, without chunk being set to discovered.
    }

    /// <summary>
    /// Set the chunk to unlocked. If it was unlocked before, this will do nothing.
    /// </summary>
    /// <param name="state">State.</param>
    public override void Unlock(NewDataChunkState state)
    {
        // Unlocking twice is a no-op, so the base state and colours are never applied a second
        // time.
        if (_chunkUIUnlocked) return;

        base.Unlock(state);

        // Colours are refreshed only in play mode, because in the editor SetInitialColors handles
        // them.
        if (Application.isPlaying)
        { 
            UpdateColors();
        }
    }


    /// <summary>
    /// Shows the background boxes. Toggles various top down, left to right animations.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    void ShowBackgroundBoxes(bool visible)
    {
        if (BackgroundButtons.Count == 0)
        {
            Debug.LogError("--------------------------------------- ShowBackgroundBoxes but there is no box created yet: " + this);
        }

        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            BackgroundButtons[i].gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Changes background colors between white and blueish.
    /// </summary>
    /// <returns><c>true</c>, if background color was set, <c>false</c> otherwise.</returns>
    /// <param name="colors">Colors.</param>
    bool SetBackgroundColor(ColorBlock colors)
    {
        if (BackgroundButtons.Count == 0)
        {
            Debug.LogWarning( // no need to throw exception, because it happens only during at the end of the fast forward
                   "Trying to set a new background color of a chunk box which does not exist. This is an error"
                   + "unless you are using fast forward mode, where cosmos might try to mark a not yet created"
                   + "chunk in a chat as discovered and inserted. chunk: " + this
               );
            return false;
        }

        foreach (Selectable background in BackgroundButtons)
        {
            background.colors = colors;
        }
        return true;
    }

    /// <summary>
    /// Sets the background button multipliter.
    /// </summary>
    /// <param name="multiplier">Multiplier.</param>
    void SetBackgroundButtonMultiplier (float multiplier)
    {
        if (BackgroundButtons.Count == 0)
        {
            Debug.LogError("Trying to set a new background color of a chunk box which does not exist.");
        }

        ColorBlock c;

        foreach (Selectable background in BackgroundButtons)
        {
            c = background.colors;
            c.colorMultiplier = multiplier;
            background.colors = c;
        }
    }

    /// <summary>
    /// Determines whether this chunk is hovered by the cursor.
    /// </summary>
    /// <returns><c>true</c> if this instance is chunk hovered; otherwise, <c>false</c>.</returns>
    protected override bool IsChunkHovered()
    {

        // -1 means the cursor is over no link, and otherwise the index selects the link whose hash
        // is compared with this chunk's id.
        int linkIndex = Orwell_TextUtilities.FindIntersectingLink(this.TextComponent, Input.mousePosition, null);

        if (linkIndex == -1)
            return false;

        TMP_LinkInfo linkInfo = TextComponent.textInfo.linkInfo[linkIndex];
        return linkInfo.hashCode == IdHash;

    }

    /// <summary>
    /// Sends a message to other dataChunk scripts, resetting their color to normal if necessary. Also handles the tool tip
    /// instatination.
    /// </summary>
    /// <returns>The tool tip.</returns>
    /// <param name="eventData">Event data.</param>
    protected override void PointerExitEvent(PointerEventData eventData)
    {
        if (_hoverCursorSet)
            DoPointerExit();
    }

    /// <summary>
    /// Sends a message to other dataChunk scripts, highlighting all text mesh components if they belong to the same
    /// data chunk.
    /// </summary>
    /// <returns>The tool tip.</returns>
    /// <param name="eventData">Event data.</param>
    protected override void PointerDownEvent(PointerEventData eventData)
    {
        // Pointer down seems to be gone deprecated, at least from c# part of UI.Button class
        // We need this to animate the chunk
        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            // The press is forwarded to every box so that the whole outline animates as one.
            BackgroundButtons[i].OnPointerDown(eventData);
        }

    }

    /// <summary>
    /// Related to pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    protected override void PointerUpEvent(PointerEventData eventData)
    {
        // Pointer down seems to be gone deprecated, at least from c# part of UI.Button class
        // We need this to animate the chunk
        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            BackgroundButtons[i].OnPointerUp(eventData);
        }
    }
		
    /// <summary>
    /// Handles the cursor entering the hover area.
    /// </summary>
    void DoPointerEnter()
    {
        // Cursor and info window changes only happen for discovered chunks, so _hoverCursorSet
        // stays false until discovery.
        if (!WasDiscovered)
            return;

        CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.DataChunkHovered, false);
        _hoverCursorSet = true;
        ApplicationManager.ChunkInfoWindowTool.OpenWindowDelayed(this);
    }

    /// <summary>
    /// Handles the cursor leaving the hover area.
    /// </summary>
    void DoPointerExit()
    {
        if (!WasDiscovered)
            return;

        CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.Normal, false);
        _hoverCursorSet = false;
        ApplicationManager.ChunkInfoWindowTool.StopOpenRequests();
    }
		
    /// <summary>
    /// Highlights chunk boxes.
    /// </summary>
    /// <param name="b">If set to <c>true</c> b.</param>
    public override void Highlight(bool b)
    {
        for (int i = 0; i < BackgroundButtons.Count; i++)
        {
            // Passing null event data to each box only switches its highlight state.
            if (b)
                BackgroundButtons[i].OnPointerEnter(null);
            else
                BackgroundButtons[i].OnPointerExit(null);
        }
    }

    /// <summary>
    /// Reparents boxes such that they are over or underneath background boxes
    /// </summary>
    public void ReparentBoxBeneathChunk(bool beneathChunk)
    {
        // With beneathChunk the boxes become children of the chunk, and otherwise they move to the
        // parent and are placed first so they draw behind the other siblings.
        var parent = (beneathChunk)? this.transform : this.transform.parent;
        for (int i = 0; i < BackgroundButtons.Count; ++i)
        {
            var buttonTransform = BackgroundButtons[i].transform;
            buttonTransform.SetParent(parent);

            if (!beneathChunk)
                buttonTransform.SetAsFirstSibling();

        }
    }

    /// <summary>
    /// The textmeshpro component.
    /// </summary>
    TextMeshProUGUI m_TextMeshPro;

    /// <summary>
    /// Contains all the buttons surrunding the text or image values contained in this chunk
    /// </summary>
    [SerializeField]
    List<Selectable> _backgroundButtons;

    /// <summary>
    /// The text component.
    /// </summary>
    TextMeshProUGUI _textComponent;

    /// <summary>
    /// The identifier hash.
    /// </summary>
    int _idHash;

    /// <summary>
    /// The default color of a text.
    /// </summary>
    string _defaultTextColor;

    /// <summary>
    /// Indicator if chunk is currently hovered.
    /// </summary>
    bool _hoverCursorSet;

}
