using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// An image that links to another document; its outline shows the link's colour.
    /// </summary>
    public class DocumentImageButtonLink : HyperLink
    {
        protected override void ShowColor(Color color)
        {
            Outline outline = GetComponent<Outline>();
            if (outline != null)
                outline.effectColor = color;
        }
    }
}
