/*
 * Checks that the player's chosen name and portrait fill the CHAR_PLAYER person and the
 * CHAR_PLAYER_ID id, and that placeholder ids in page text, header text and listed labels are
 * replaced with the current names. The second test shows a person's name turning from unknown to
 * known, and a dictionary of names taking precedence.
 */
using System.Collections.Generic;
using Orwell.Documents;
using Orwell.Saving;
using TMPro;
using UnityEngine;
using Xunit;

public class PlayerNameTests : EngineTest
{
    [Fact]
    public void ThePlayersNameIdAndPortraitFillThePlayerAndReplaceTheNamesInDocuments()
    {
        TextMeshProUGUI pageText = null, headerText = null, label = null;
        Engine.Build(() =>
        {
            new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
            WorldScene.ImportPrefabs();
            var presence = new GameObject("presence").AddComponent<OnlinePresence>();
            presence._header = WorldScene.Document<WebsiteHeader>("header", presence.transform);
            Website page = WorldScene.Document<Website>("page", presence.transform);
            page._onlinePresence = presence;
            // The text holds both placeholders and a chunk, so the expected text checks the
            // replaced names next to the chunk's link markup.
            pageText = WorldScene.ImportedText(page, "Welcome CHAR_PLAYER, your id is CHAR_PLAYER_ID, the <d id='key'>harbour key</d>.");
            headerText = WorldScene.Text(presence._header.transform, "txt");
            headerText.text = "Hi CHAR_PLAYER";
            label = WorldScene.Text(null, "label");
            label.text = "Agent CHAR_PLAYER reporting";

            var replacer = new GameObject("replacer").AddComponent<DocumentPlayerNameReplacer>();
            replacer._replaceWithinWebsites = new List<string> { "page" };
            replacer._replaceInTexts = new[] { label };
        });
        // Until a name is saved, the placeholder resolves to the known name Player.
        SceneParts.Person("CHAR_PLAYER", "CHAR_PLAYER", "Player");
        NameResolver.Instance.RegisterAndUpdateNames(label);
        Assert.Equal("Agent Player reporting", label.text);

        Engine.Frame();
        // Name and portrait are set between frames, and the unlock below then turns the key chunk
        // into a coloured link in the same text.
        SaveGameManager.Instance.CurrentSession.PlayerName = "Winston";
        SaveGameManager.Instance.CurrentSession.PlayerPortrait = 2;
        Engine.Frame();
        pageText.GetComponent<TextDataChunk>().Unlock(SceneParts.ChunkState("key"));
        Engine.Frame();

        Person player = Cosmos.GetInstance().GetPerson("CHAR_PLAYER");
        // The id is derived from the name by GetOrwellId and becomes CHAR_PLAYER_ID's known name.
        string orwellId = UIProfileSlot.GetOrwellId("Winston");
        Assert.Equal("Winston", player.DisplayName);
        // The portrait index 2 is stored as the text "2".
        Assert.Equal("2", player.GetData(Person.BaseData.Portrait)[0].Text);
        Assert.Equal(orwellId, Cosmos.GetInstance().GetPerson("CHAR_PLAYER_ID").GetKnownName());
        Assert.Equal("Welcome Winston, your id is " + orwellId + ", the <link=\"key\"><color=#2FB4E9>harbour key</color></link>.", pageText.text);
        Assert.Equal("Hi Winston", headerText.text);
        Assert.Equal("Agent Winston reporting", label.text);
    }

    [Fact]
    public void NamesFollowTheKnownNameAndNewNamesGoFirst()
    {
        Person anna = WorldScene.Person("CHAR_A", true, false);
        WorldScene.Person("CHAR_AB", false, false);
        TextMeshProUGUI label = WorldScene.Text(null, "label");
        // CHAR_AB starts with CHAR_A, so its replacement must not become Anna's name followed by
        // B; a person without a known name is shown as ?.
        label.text = "CHAR_A and CHAR_AB";

        NameResolver.Instance.RegisterAndUpdateNames(label);
        anna.AddData(Person.BaseData.Name, "Anna Svensson");
        // The name added after registration appears only after UpdateOccurences is called.
        NameResolver.Instance.UpdateOccurences(label, NameOccurrence.DocumentType.Neither);

        Assert.Equal("Anna Svensson and ?", label.text);
        // The dictionary's Ann replaces the name stored on the person.
        Assert.Equal("Ann and ?", NameResolver.Instance.GetUpdatedNames("CHAR_A and CHAR_AB", new Dictionary<string, string> { { "CHAR_A", "Ann" } }));
    }
}
