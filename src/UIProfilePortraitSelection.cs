using Orwell.Saving;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The portrait picker of profile creation: its image shows the chosen portrait, and its drawer
/// holds a button for each preset portrait, in id order.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIProfilePortraitSelection : MonoBehaviour
{
    /// <summary>
    /// The preset portraits are Resources/ProfilePortraits/portrait_0 to portrait_(PORTRAIT_COUNT-1).
    /// </summary>
    public const int PORTRAIT_COUNT = 8;
    private const string PORTRAIT_RESOURCE_PATH = "ProfilePortraits/portrait_";

    public GameObject PortraitDrawer;

    private Sprite mNoPortraitSprite;

    public static Sprite GetProfilePortraitById(int id)
    {
        if (id < 0 || id >= PORTRAIT_COUNT)
        {
            return null;
        }
        return Resources.Load<Sprite>(PORTRAIT_RESOURCE_PATH + id);
    }

    private void Awake()
    {
        mNoPortraitSprite = GetComponent<Image>().sprite;
        Button[] buttons = PortraitDrawer.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length && i < PORTRAIT_COUNT; i++)
        {
            Sprite portrait = GetProfilePortraitById(i);
            buttons[i].GetComponent<Image>().sprite = portrait;
            buttons[i].onClick.AddListener(() =>
            {
                ProfileManager.Instance.SetCustomPortrait(portrait);
                TogglePortraitDrawer();
            });
        }
        PortraitDrawer.SetActive(false);
    }

    public void TogglePortraitDrawer()
    {
        PortraitDrawer.SetActive(!PortraitDrawer.activeSelf);
    }

    /// <summary>
    /// Gives the profile being created the id of the chosen preset portrait (-1 for any other
    /// sprite).
    /// </summary>
    public void SetCustomPortrait(Sprite sprite)
    {
        int id = -1;
        for (int i = 0; i < PORTRAIT_COUNT; i++)
        {
            if (sprite != null && GetProfilePortraitById(i) == sprite)
            {
                id = i;
            }
        }
        ProfileManager.Instance.NewlyCreatedProfile.PlayerPortrait = id;
    }

    public void ResetPortrait()
    {
        GetComponent<Image>().sprite = mNoPortraitSprite;
        PortraitDrawer.SetActive(false);
    }
}
