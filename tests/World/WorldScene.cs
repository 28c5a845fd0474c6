using System.Collections.Generic;
using Orwell.Applications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// The objects of the game scene that the world's tests share: the prefabs the importer uses,
/// texts, documents, persons and the tools the chunk window needs.
/// </summary>
static class WorldScene
{
    public static void ImportPrefabs()
    {
        var prefabs = new GameObject("ContentImportPrefabs").AddComponent<ContentImportPrefabs>();
        prefabs._dummyElementContainer = new GameObject("container");
        prefabs._dummyImagePrefab = Add<Image>("dummy image").gameObject;
        prefabs._dummyTextTMPImportPrefab = Add<TextMeshProUGUI>("dummy text").gameObject;
        ((RectTransform)prefabs._dummyTextTMPImportPrefab.transform).sizeDelta = new Vector2(600f, 200f);
    }

    public static TextMeshProUGUI Text(Transform parent, string name)
    {
        var text = Add<TextMeshProUGUI>(name, parent);
        text.rectTransform.sizeDelta = new Vector2(600f, 200f);
        return text;
    }

    public static T Document<T>(string id, Transform parent = null) where T : Document
    {
        var document = Add<T>(id, parent);
        document._id = id;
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

    public static Person Person(string id, bool isTarget, bool isUnlocked, string name = null)
    {
        var person = SceneParts.Person(id, id, "?", isTarget);
        person.IsUnlocked = isUnlocked;
        if (name != null)
            person.AddData(global::Person.BaseData.Name, name);
        return person;
    }

    /// <summary>The chunk window tool with its presenter and window prefab, the tooltip and the app manager.</summary>
    public static ChunkInfoWindowTool WindowTools()
    {
        new GameObject("Cursor").AddComponent<CursorController>();
        new GameObject("ToolTip").AddComponent<ToolTip>();

        var window = new GameObject("window prefab").AddComponent<ChunkWindow>();
        window._headerAndFooterContainer = Add<VerticalLayoutGroup>("header and footers", window.transform).gameObject;
        window._columnContainer = (RectTransform)Child("columns", window.transform).transform;
        window._background = Add<Image>("background", window.transform);
        window._arrow = Add<Image>("arrow", window.transform);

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
