using System.Collections.Generic;
using Orwell.Applications;
using Orwell.Applications.Presenter;
using Orwell.Documents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects of the game scene that the world's tests share: the prefabs the importer uses,
/// texts, documents, a chunk state and the tools the chunk window needs.
/// </summary>
static class WorldScene
{
    public static void ImportPrefabs()
    {
        var prefabs = new GameObject("ContentImportPrefabs").AddComponent<ContentImportPrefabs>();
        prefabs._dummyElementContainer = new GameObject("container");
        prefabs._dummyImagePrefab = new GameObject("dummy image", typeof(Image));
        prefabs._dummyTextTMPImportPrefab = new GameObject("dummy text", typeof(TextMeshProUGUI));
        ((RectTransform)prefabs._dummyTextTMPImportPrefab.transform).sizeDelta = new Vector2(600f, 200f);
    }

    public static TextMeshProUGUI Text(Transform parent, string name)
    {
        var text = new GameObject(name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        text.transform.SetParent(parent, false);
        text.rectTransform.sizeDelta = new Vector2(600f, 200f);
        return text;
    }

    public static T Document<T>(string id, Transform parent = null) where T : Document
    {
        var document = new GameObject(id).AddComponent<T>();
        document._id = id;
        document.transform.SetParent(parent, false);
        return document;
    }

    /// <summary>A text of a document laid out by the importer from tagged text.</summary>
    public static TextMeshProUGUI ImportedText(Document document, string taggedText)
    {
        TextMeshProUGUI text = Text(document.transform, "txt");
        var paragraph = new TextParagraph();
        paragraph.AddTextContents(FileImportTools.ParseXmlTextContents(taggedText));
        FileImportTools.PopulateTextAndImages(new List<IInteractiveElement> { paragraph }, document.gameObject, false);
        return text;
    }

    public static NewDataChunkState ChunkState(string chunkId, params UpdateProfileState[] updates)
    {
        var state = ScriptableObject.CreateInstance<NewDataChunkState>();
        state._chunkId = chunkId;
        state._profileUpdates.AddRange(updates);
        foreach (UpdateProfileState update in updates)
            update._parentChunkState = state;
        return state;
    }

    public static UpdateProfileState Update(long id, string personId, Person.BaseData field, string text)
    {
        var update = ScriptableObject.CreateInstance<UpdateProfileState>();
        update._objectId = id;
        update._personId = personId;
        update._field = field;
        update._text = text;
        return update;
    }

    public static Person Person(string id, bool isTarget, bool isUnlocked, string name = null)
    {
        var person = new Person(id, id, "?", "F-" + id, "", "", "", "", "", isTarget);
        person.IsUnlocked = isUnlocked;
        if (name != null)
            person.AddData(global::Person.BaseData.Name, name);
        Cosmos.GetInstance().Add(person);
        return person;
    }

    /// <summary>The chunk window tool with its presenter and window prefab, the tooltip and the app manager.</summary>
    public static ChunkInfoWindowTool WindowTools()
    {
        new GameObject("Cursor").AddComponent<CursorController>();
        new GameObject("ToolTip").AddComponent<ToolTip>();

        var window = new GameObject("window prefab").AddComponent<ChunkWindow>();
        window._headerAndFooterContainer = new GameObject("header and footers", typeof(VerticalLayoutGroup));
        window._headerAndFooterContainer.transform.SetParent(window.transform, false);
        window._columnContainer = (RectTransform)new GameObject("columns").transform;
        window._columnContainer.SetParent(window.transform, false);
        window._background = new GameObject("background", typeof(Image)).GetComponent<Image>();
        window._background.transform.SetParent(window.transform, false);
        window._arrow = new GameObject("arrow", typeof(Image)).GetComponent<Image>();
        window._arrow.transform.SetParent(window.transform, false);

        var tool = new GameObject("ChunkInfoWindowTool").AddComponent<ChunkInfoWindowTool>();
        tool.GetComponent<ChunkInfoWindowToolPresenter>()._windowPrefab = window.gameObject;
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        return tool;
    }

    /// <summary>The screen position of a character of a text.</summary>
    public static Vector3 PositionOf(TMP_Text text, int characterIndex)
    {
        TMP_CharacterInfo c = text.textInfo.characterInfo[characterIndex];
        return text.transform.TransformPoint((c.bottomLeft + c.topRight) * 0.5f);
    }
}
