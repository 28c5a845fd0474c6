using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A data chunk shown as an image; its image's selectable is its only box.
/// </summary>
[Serializable]
public class ImageDataChunk : DataChunk
{
    public override void Initialize()
    {
        throw new NotImplementedException();
    }

    public override List<ChunkFlashAnimation> GetFlashAnimator()
    {
        throw new NotImplementedException();
    }

    protected override void ShowDiscoveryAnimation()
    {
        throw new NotImplementedException();
    }

    protected override IEnumerator ShowOpenInToolAnimation()
    {
        throw new NotImplementedException();
    }

    public override RectTransform GetChunkRect()
    {
        throw new NotImplementedException();
    }

    public override Vector2[] GetChunkBounds()
    {
        throw new NotImplementedException();
    }

    protected override bool IsThereAnotherUnlockedChunkUI()
    {
        throw new NotImplementedException();
    }

    public override void UpdateColors(bool force = false)
    {
        throw new NotImplementedException();
    }

    protected override bool IsChunkHovered()
    {
        throw new NotImplementedException();
    }

    public override void Highlight(bool b)
    {
        throw new NotImplementedException();
    }
}
