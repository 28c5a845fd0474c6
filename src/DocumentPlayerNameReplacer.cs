/*
 * Picks a save game one frame after start, copies its player name and portrait into the Person
 * that Cosmos holds under _personId, and adds a second Person whose id is _personId plus "_ID" and
 * whose data carries the profile's player id. Only after these person updates does it ask
 * NameResolver to update name occurrences in each configured website, mail and text field. The
 * chosen save game is kept in _saveGame, which the name and portrait steps both read; when it is
 * null, neither step changes the Person.
 */
using UnityEngine;
using System.Collections;
using Orwell.Documents;
using System.Collections.Generic;
using Orwell.Saving;

public class DocumentPlayerNameReplacer : MonoBehaviour {

	/// <summary>
	/// Document ids looked up in Cosmos; an id with no document is skipped.
	/// </summary>
	public List<string> _replaceWithinWebsites;
	/// <summary>
	/// Mail ids; a missing mail, or one whose Text is null, is skipped.
	/// </summary>
	public List<long> _replaceWithinMails;
	public TMPro.TextMeshProUGUI[] _replaceInTexts;
    /// <summary>
    /// Id of the Person to update; with the default value, the extra Person gets the id
    /// "CHAR_PLAYER_ID".
    /// </summary>
    public string _personId = "CHAR_PLAYER";

    /// <summary>
    /// True reads the newly created profile from ProfileManager; false reads the current session
    /// from SaveGameManager.
    /// </summary>
    public bool GetDataFromProfileManager;
    SaveGame _saveGame;

	IEnumerator Start () 
	{
        // Current session is not yet set when this method runs :(
        yield return null;
        if (GetDataFromProfileManager) {
            _saveGame = ProfileManager.Instance.NewlyCreatedProfile;
            // A missing profile is only logged and Start carries on, so the later steps run with a
            // null save game.
            if (_saveGame == null) {
                Debug.LogError("No savegame found (ProfileManager.Instance.NewlyCreatedProfile)");
            }
        } else {
            _saveGame = SaveGameManager.Instance.CurrentSession;
        }
        SetPlayerDisplayName();
        SetPlayerId();
        SetPlayerProfilePortrait();

        if (_replaceWithinWebsites != null) {
            for (int i = 0; i < _replaceWithinWebsites.Count; i++) {
                ReplaceNameInWebsite(_replaceWithinWebsites[i]);
            }
        }

        if (_replaceWithinMails != null) {
            for (int i = 0; i < _replaceWithinMails.Count; i++) {
                ReplaceNameInMail(_replaceWithinMails[i]);
            }
        }

        if (_replaceInTexts != null) {
            for (int i = 0; i < _replaceInTexts.Length; i++) {
                ReplaceNameInText(_replaceInTexts[i]);
            }
        }
    }

    void SetPlayerId() {
        
        // The profile name always comes from SaveGameManager, whichever source
        // GetDataFromProfileManager chose for _saveGame.
        string profileName = SaveGameManager.Instance.GetProfilePlayerName();
        string oid = UIProfileSlot.GetOrwellId(profileName);

        CreatePlayerIdDummyPerson(oid);

    }

    void CreatePlayerIdDummyPerson(string orwellPlayerId) {

        string dummyPlayerId = _personId + "_ID";
        // The dummy id fills the first two arguments and the player id the third; every other text
        // argument is empty.
        Person p = new Person(dummyPlayerId, dummyPlayerId, orwellPlayerId, string.Empty, string.Empty, string.Empty, 
            string.Empty, string.Empty, string.Empty, false);

        Cosmos.GetInstance().Add(p);

    }

    void SetPlayerDisplayName() {

        Person playerPerson = Cosmos.GetInstance().GetPerson(_personId);
        if (playerPerson != null) {
            // A null save game counts as an empty name, which takes the logging branch and leaves
            // DisplayName unchanged.
            string playerName = _saveGame != null ? _saveGame.PlayerName : string.Empty;
            if (!string.IsNullOrEmpty(playerName)) {
                playerPerson.DisplayName = playerName;
                Debug.LogError("Setting CHAR_PLAYER's displayname to '" + playerName + "'");
            } else {
                Debug.LogError(this + ": name in savegame is empty");
            }
        } else {
            Debug.LogError(this + ": no such player '" + _personId);
        }
    }

    void SetPlayerProfilePortrait() {

        Person playerPerson = Cosmos.GetInstance().GetPerson(_personId);
        if (playerPerson != null) {
            // -1 stands for no index, so a missing save game adds no Portrait entry; an index of 3
            // is stored as the string "3".
            int profilePortraitIndex = _saveGame != null ? _saveGame.PlayerPortrait : -1;
            if (profilePortraitIndex != -1) {
                playerPerson.AddData(Person.BaseData.Portrait, profilePortraitIndex.ToString());
            }
            // A custom portrait sets the default sprite and a bookmark sprite built from a
            // processed copy of its texture, with 0.75f passed to the processing as given.
            if (_saveGame != null && SaveGameManager.HasCustomPortrait(_saveGame)) {
                Sprite sprite = SaveGameManager.GetPortrait(_saveGame);
                if(sprite != null) {
                    playerPerson.DefaultPortraitPath = sprite;
                    Texture2D texture = TextureTools.RemoveBevelEdgeUpperRightRuntime(sprite.texture, 0.75f);
                    Sprite bookmarkSprite = TextureTools.TextureToSprite(texture);
                    playerPerson.DefaultPortraitRelationshipBookmark = bookmarkSprite;
                }
            }
        } else {
            Debug.LogError(this + ": no such player '" + _personId);
        }
    }

	void ReplaceNameInWebsite(string websiteId) 
	{
		Document doc = Cosmos.GetInstance().GetDocument(websiteId, false);
		if(doc != null) 
		{
			// Inactive children are included, so hidden texts are updated too.
			TMPro.TextMeshProUGUI[] texts = doc.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
			if(texts != null) 
			{
				for (int i = 0; i < texts.Length; i++) {
					
					NameResolver.Instance.UpdateOccurences(texts[i], NameOccurrence.DocumentType.Neither);
				}
			}

			// The document is taken to be a Website; the header of its online presence is searched
			// as well, again including inactive children.
			texts = (doc as Website)._onlinePresence.Header.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
			if(texts != null) {
				for (int i = 0; i < texts.Length; i++) {
					NameResolver.Instance.UpdateOccurences(texts[i], NameOccurrence.DocumentType.Neither);
				}
			}
		}
	}

	void ReplaceNameInMail(long mailId) 
	{
		Mail mail = Cosmos.GetInstance().GetMail(mailId);
		if(mail != null && mail.Text != null) {
            NameResolver.Instance.UpdateOccurences(mail.Text, NameOccurrence.DocumentType.Neither);
		}
	}

	void ReplaceNameInText(TMPro.TextMeshProUGUI textField) 
	{
		// All three paths pass DocumentType.Neither.
		NameResolver.Instance.UpdateOccurences(textField, NameOccurrence.DocumentType.Neither);
	}
}
