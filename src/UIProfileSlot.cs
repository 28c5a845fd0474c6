using System.Collections;
using Orwell.Saving;
using UnityEngine;

/// <summary>
/// One profile slot of the main menu: a save's name, day and portrait, or the empty slot that
/// starts profile creation.
/// </summary>
public class UIProfileSlot : MonoBehaviour
{
    public SaveGame AttachedSaveGame;

    public void SetSaveGame(SaveGame saveGame)
    {
        throw new System.NotImplementedException();
    }

    public int GetProfilSlotNumber()
    {
        throw new System.NotImplementedException();
    }

    public void UpdatePorfileSlotNumber()
    {
        throw new System.NotImplementedException();
    }

    public void SetActiveImmediately(bool active)
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator DeletionAnimation(float fadeTime, float collapseTime, bool collapse)
    {
        throw new System.NotImplementedException();
    }

    public IEnumerator FadeInAnimation(float time)
    {
        throw new System.NotImplementedException();
    }

    public void LoadAttachedSavegame()
    {
        throw new System.NotImplementedException();
    }

    public static string GetOrwellId(string playerName)
    {
        throw new System.NotImplementedException();
    }
}
