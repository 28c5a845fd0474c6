using UnityEngine;

namespace Orwell.Applications.Presenter.Animations
{
    /// <summary>
    /// The blaze that draws the eye to a new entry's icon.
    /// </summary>
    public class ToolIconAnimator : MonoBehaviour
    {
        public void PlayBlazeAnimation()
        {
            throw new System.NotImplementedException();
        }
    }
}
