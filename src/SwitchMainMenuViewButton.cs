/*
 * An image button that asks MainMenuScreenHandler to open its configured view on click, then
 * ignores further clicks until OnEnable restores raycasting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class SwitchMainMenuViewButton : MonoBehaviour, IPointerClickHandler
{
    public MainMenuScreenHandler.MainMenuView SwitchToView;

    private Image mImage;

    public void OnPointerClick(PointerEventData eventData)
    {
        MainMenuScreenHandler.Instance.OpenMenu(SwitchToView, true, true);
        mImage.raycastTarget = false;
    }

    private void OnEnable()
    {
        if (mImage == null) { mImage = GetComponent<Image>(); }
        mImage.raycastTarget = true;
    }
}
