using System;
using System.Collections;
using System.Text;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One profile slot of the main menu: a save's number, name, day and portrait, or the empty slot
/// whose click starts profile creation. Its number is its place among the slots beside it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIProfileSlot : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Null for the empty slot; set at run time only.
    /// </summary>
    [NonSerialized]
    public SaveGame AttachedSaveGame;

    public GameObject ProfileInfo;
    public GameObject EmptySlotInfo;
    public TextMeshProUGUI ProfileNumberLabel;
    public TextMeshProUGUI PlayerNameLabel;
    public TextMeshProUGUI DayOnDutyLabel;
    public TextMeshProUGUI OrwellIdLabel;
    public Image PortraitImage;
    public Button OptionsButton;
    public ProfileOptionsWindow OptionsWindow;

    private int mSlotNumber;

    private CanvasGroup Group
    {
        get { return GetComponent<CanvasGroup>(); }
    }

    private void Awake()
    {
        UpdatePorfileSlotNumber();
        OptionsButton.onClick.AddListener(OpenProfileOptions);
    }

    public void SetSaveGame(SaveGame saveGame)
    {
        AttachedSaveGame = saveGame;
        ProfileInfo.SetActive(saveGame != null);
        EmptySlotInfo.SetActive(saveGame == null);
        if (saveGame == null)
        {
            return;
        }
        PlayerNameLabel.text = saveGame.PlayerName;
        DayOnDutyLabel.text = "Day " + saveGame.GetCurrentDay();
        OrwellIdLabel.text = GetOrwellId(saveGame.PlayerName);
        PortraitImage.sprite = SaveGameManager.GetPortrait(saveGame);
    }

    public int GetProfilSlotNumber()
    {
        return mSlotNumber;
    }

    /// <summary>
    /// Counts the shown profile slots before this one among its siblings.
    /// </summary>
    public void UpdatePorfileSlotNumber()
    {
        mSlotNumber = 1;
        Transform parent = transform.parent;
        if (parent != null)
        {
            for (int i = 0; i < transform.GetSiblingIndex(); i++)
            {
                Transform sibling = parent.GetChild(i);
                if (sibling.gameObject.activeSelf && sibling.GetComponent<UIProfileSlot>() != null)
                {
                    mSlotNumber++;
                }
            }
        }
        ProfileNumberLabel.text = "Profile 0" + mSlotNumber;
    }

    /// <summary>
    /// Shows or hides the slot at once, without a fade.
    /// </summary>
    public void SetActiveImmediately(bool active)
    {
        Group.alpha = active ? 1f : 0f;
        Group.interactable = active;
    }

    /// <summary>
    /// Fades the slot out; with collapse it then shrinks to no height, so the slots below move up,
    /// and takes its size back while hidden.
    /// </summary>
    public IEnumerator DeletionAnimation(float fadeTime, float collapseTime, bool collapse)
    {
        Group.interactable = false;
        yield return StartCoroutine(FadeTo(0f, fadeTime));
        if (collapse)
        {
            for (float t = 0f; t < collapseTime; t += Time.deltaTime)
            {
                transform.localScale = new Vector3(1f, 1f - t / collapseTime, 1f);
                yield return null;
            }
        }
        transform.localScale = Vector3.one;
    }

    public IEnumerator FadeInAnimation(float time)
    {
        yield return StartCoroutine(FadeTo(1f, time));
        Group.interactable = true;
    }

    private IEnumerator FadeTo(float alpha, float time)
    {
        float start = Group.alpha;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            Group.alpha = Mathf.Lerp(start, alpha, t / time);
            yield return null;
        }
        Group.alpha = alpha;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!Group.interactable)
        {
            return;
        }
        if (AttachedSaveGame == null)
        {
            ProfileManager.Instance.LaunchProfileCreation(this);
        }
        else
        {
            LoadAttachedSavegame();
        }
    }

    private void OpenProfileOptions()
    {
        OptionsWindow.gameObject.SetActive(true);
        OptionsWindow.SetCurrentProfileSlot(this);
    }

    public void LoadAttachedSavegame()
    {
        ProfileManager.Instance.LaunchProfileAndGameSceneLoading(AttachedSaveGame, GetProfilSlotNumber());
    }

    /// <summary>
    /// The player's id, made from the name: the same name always gives the same id.
    /// </summary>
    public static string GetOrwellId(string playerName)
    {
        uint hash = 2166136261;
        foreach (byte b in Encoding.UTF8.GetBytes(playerName ?? string.Empty))
        {
            hash = (hash ^ b) * 16777619;
        }
        return string.Format("{0:X4}-{1:X4}", hash >> 16, hash & 0xFFFF);
    }
}
