using UnityEngine;

/// <summary>
/// The portrait picker of profile creation, with its drawer of preset portraits.
/// </summary>
public class UIProfilePortraitSelection : MonoBehaviour
{
    public static Sprite GetProfilePortraitById(int id)
    {
        throw new System.NotImplementedException();
    }

    public void TogglePortraitDrawer()
    {
        throw new System.NotImplementedException();
    }

    public void SetCustomPortrait(Sprite sprite)
    {
        throw new System.NotImplementedException();
    }

    public void ResetPortrait()
    {
        throw new System.NotImplementedException();
    }
}
