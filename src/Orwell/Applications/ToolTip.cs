using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// The tooltip layer that chunk windows are shown in: it places the window beside the chunk,
    /// holds the conflict links and the chunk's ignore toggle, and gives the canvas scale factors.
    /// </summary>
    public class ToolTip : MonoBehaviour
    {
        public float currentXScaleFactor = 1f;
        public float currentYScaleFactor = 1f;

        public static ToolTip Instance { get { throw new System.NotImplementedException(); } }

        public void SetHorizontalLayoutGroup(VerticalLayoutGroup layoutGroup)
        {
            throw new System.NotImplementedException();
        }

        public bool SetTooltip(Vector2[] chunkBounds, string[] links)
        {
            throw new System.NotImplementedException();
        }

        public void SetChunkLinks(List<ChunkInfoWindowToolPresenter.ChunkLinkOccurrence> chunkLinks)
        {
            throw new System.NotImplementedException();
        }

        public void SetChunkIgnoreToggle(bool canBeToggled, UnityAction toggleIgnore)
        {
            throw new System.NotImplementedException();
        }
    }
}
