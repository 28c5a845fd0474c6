/*
 * Turns markup text into lists of TextContent parts and fills a document's UI with paragraphs of
 * text, images and drop slots, plus helpers for file names and PNG saving. ParseXmlTextContents
 * escapes each "&", lets GetXmlDoc wrap the text in a root element, and maps every top-level node
 * to a plain, clickable, draggable or variable part. PopulateTextAndImages walks the paragraphs:
 * images and drop slots are looked up by name under the document or created as dummies, and text
 * paragraphs fill the document's existing text fields from the last one back, then new fields.
 * Dummies and new fields go into one container, made on first need below the lowest content and
 * shared through a ref parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Orwell.Applications;
using System.IO;
using System.Xml;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using UnityQuery;
using UnityQuery.Components;
using Rotorz.Extras;
using Text = TMPro.TextMeshProUGUI; // set using TMProImplementation.
using System.Linq;

public static class FileImportTools {

    public static string DATACHUNK_TOKEN_LONG = "data";
    /// <summary>
    /// Compared with the lower-cased image id, so "Image_Char_Player" also gets a PlayerAvatar.
    /// </summary>
    private static readonly string CHAR_PLAYER_IMAGE_ID = "image_char_player";
    /// <summary>
    /// Channels 175, 85 and 185 out of 255 scaled to Unity's 0..1 range; alpha is 1.
    /// </summary>
    private static readonly Color UPDATE_DROP_OUTLINE_COLOR = new Color(175.0f / 255.0f, 85.0f / 255.0f, 185.0f / 255.0f);
    /// <summary>
    /// Used for both the x and y outline distance of a drop slot.
    /// </summary>
    private static readonly float UPDATE_DROP_OUTLINE_WIDTH = 4.0f;
    /// <summary>
    /// Width of the container made for dummy images and drop slots.
    /// </summary>
    public static readonly float READER_UI_DIMENSION_X = 1289f;
    // we cannot produce actual xml, because "&" has to be escaped in xml, which we don't want to, because that would require modifying our stored texts.
    // so "&" is escaped before parsing and unescaped again afterwards (see EscapeAmpersand / UnescapeAmpersand)
    //			xml tag	that we use  |  actual tag used in xml
    private const string LINK_TAG_TOKEN = "l"; //l
    /// <summary>
    /// The parser lower-cases each element name before matching these tokens, so "&lt;L&gt;" counts
    /// as a link as well.
    /// </summary>
    public const string IMAGE_TAG_TOKEN = "i"; //i
    public const string SLOT_TAG_TOKEN = "s"; //s
    private const string DATACHUNK_TAG_TOKEN = "d"; //data
    private const string EMPTY_LINE_TOKEN = "el";
    public const string VARIABLE_TAG_TOKEN = "v";

    private static string _folderPath = Application.dataPath.Replace("/", @"\") + @"\UI\Content\";

    #region XML

    /// <summary>
    /// Returns null when GetXmlDoc yields no root element; otherwise one part per top-level node.
    /// Example: "Hi &lt;l id='x'&gt;here&lt;/l&gt;" gives a simple part "Hi " and a clickable part
    /// "here" targeting "x".
    /// </summary>
    public static List<TextContent> ParseXmlTextContents(string s) {
        List<TextContent> textContents = new List<TextContent>();
        TextContent textContent = null;

        // A null input stays null and GetXmlDoc then appends nothing, so the root is empty and the
        // result is an empty list.
        string content = EscapeAmpersand(s);
        XmlDocument xmlDoc = GetXmlDoc(content, true);

        if (xmlDoc == null || xmlDoc.DocumentElement == null) {
            return null;
        }

        foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes) {
            string fileConatent;
            // Reset on each pass so a node that yields no part reaches the warning below instead
            // of re-adding the previous part.
            textContent = null;

            // An image tag or an unknown tag gives no part, and logs a warning.
            switch (node.NodeType) {
            // For comments and CDATA the inner text is their content, so it is shown like plain
            // text; with whitespace preserved, a whitespace-only run between tags also becomes its
            // own part.
            case XmlNodeType.Text:
            case XmlNodeType.Whitespace:
            case XmlNodeType.SignificantWhitespace:
            case XmlNodeType.Comment:
            case XmlNodeType.CDATA:
                fileConatent = UnescapeAmpersand(node.InnerText);
                textContent = new TextContentSimple(fileConatent);
                break;


            case XmlNodeType.Element:
                string attKey = null;
                string attValue = null;
                // Read before the tag is known; with zero or several attributes the key and value
                // stay null and a warning is logged. Links and data chunks use only the value, so
                // the attribute's name does not matter there.
                ReadFirstXmlAttribute(node, ref attKey, ref attValue);

                // InnerText joins the text of all descendants, so tags nested inside a link or
                // data chunk are flattened into its text.
                switch (node.Name.ToLower()) {
                case LINK_TAG_TOKEN:

                    fileConatent = UnescapeAmpersand(node.InnerText);
                    textContent = new TextContentClickable(fileConatent, attValue);

                    break;

                case DATACHUNK_TAG_TOKEN:
                    fileConatent = UnescapeAmpersand(node.InnerText);
                    textContent = new TextContentDraggable(fileConatent, attValue);
                    break;

                case IMAGE_TAG_TOKEN:
                    // content not used for images

                    break;

                case VARIABLE_TAG_TOKEN:
                    TextContentDraggable tcd = null;

                    // variable-tags can have inner data
                    XmlNode innerNode = node.SelectSingleNode(DATACHUNK_TAG_TOKEN);
                    if (innerNode != null) {

                        string attKeyInner = null;
                        string attValueInner = null;
                        ReadFirstXmlAttribute(innerNode, ref attKeyInner, ref attValueInner);

                        fileConatent = UnescapeAmpersand(innerNode.InnerText);
                        tcd = new TextContentDraggable(fileConatent, attValueInner);
                    }

                    fileConatent = UnescapeAmpersand(node.InnerText);
                    textContent = new TextContentVariable(fileConatent, attKey, attValue, tcd);

                    break;

                default:
                    Debug.LogWarning("Unknown Tag '" + node.Name + "'.");
                    break;

                }
                break;
            }

            if (textContent != null) {
                textContents.Add(textContent);
            } else {
                Debug.LogWarning("There was an error reading the file.");
            }
        }

        return textContents;
    }

    static string EscapeAmpersand(string s) {
        if (s == null)
            return null;

        // Every "&", including one that already forms an entity, becomes "&amp;". The unescape
        // step below restores it exactly.
        s = s.Replace(@"&", @"&amp;"); // replace "&" with its escapeSequence, so that it is not parsed as escapeSequence itself

        return s;
    }

    static string UnescapeAmpersand(string s) {

        // The parser has already turned each "&amp;" made by EscapeAmpersand back into "&", so
        // this replace only meets text that held "&amp;" before escaping: stored "&amp;" ends as
        // "&", while stored "&lt;" comes out as the literal "&lt;".
        s = s.Replace(@"&amp;", @"&"); // revert replacement by replacing its escapeSequence-representation with the correct value ("&")

        return s;
    }

    /// <summary>
    /// Extension method; the ref arguments keep their incoming values unless the node has exactly
    /// one attribute, and a plain "&lt;v&gt;" with no attribute also logs the warning.
    /// </summary>
    public static void ReadFirstXmlAttribute(this XmlNode node, ref string attKey, ref string attValue) {


        if (node.Attributes != null) {
            if (node.Attributes.Count == 1) {
                attKey = node.Attributes[0].LocalName;
                attValue = node.Attributes[0].Value;
            } else {
                Debug.LogWarning("There are more or less attributes in a node than 1.");
            }
        }


    }

    /// <summary>
    /// A document object is returned even when parsing fails; the error is only logged, and
    /// ParseXmlTextContents checks DocumentElement to tell.
    /// </summary>
    public static XmlDocument GetXmlDoc(string s, bool preserveWhiteSpace) {

        // hack: add a root element surrounding the actual content-node.
        // That way we allow content with multiple text-depth-levels (for example: Text oustide, Text in italic, ...)
        // in ParseXmlTextContents(), only the children of the root element are read

        StringBuilder sb = new StringBuilder(@"<?xml version='1.0'?>");
        // Without the wrapper, text like "a<l x='1'>b</l>" has a top-level text node and no single
        // root, which LoadXml rejects.
        sb.Append(@"<root>");
        sb.Append(s);
        sb.Append(@"</root>");

        XmlDocument doc = new XmlDocument();

        // With no resolver, no external entities or DTDs are fetched while loading.
        doc.XmlResolver = null;
        // ParseXmlTextContents passes true, so spaces between tags survive as their own nodes.
        doc.PreserveWhitespace = preserveWhiteSpace;

        try {
            doc.LoadXml(sb.ToString());
        } catch (XmlException exception) {
            // The message shows only the inner content, not the added declaration and root.
            Debug.LogError("Error reading xml: '" + s + "'. Did you forget to escape illegal characters (like '<', '>', '&') or is a clsoing-tag missing? Error: " + exception.ToString());
        }


        return doc;
    }

    /// <summary>
    /// Appends the paragraph's chunk ids to the object's name; a null or empty id string leaves the
    /// name unchanged.
    /// </summary>
    static void AddChunkIdsToObjectName(GameObject go, TextParagraph tp) {

        string chunkIds = tp.GetChunkIdsConcatenated();

        if (!string.IsNullOrEmpty(chunkIds)) {
            go.name = go.name + " (chunks: '" + chunkIds + "')";
        }
    }

    /// <summary>
    /// Same pattern for link ids, written without quotes.
    /// </summary>
    static void AddLinkIdsToObjectName(GameObject go, TextParagraph tp) {

        string linkIds = tp.GetLinkIds();

        if (!string.IsNullOrEmpty(linkIds)) {
            go.name = go.name + " (links: " + linkIds + ")";
        }
    }
    #endregion

    #region SIMPLE_UI
    /// <summary>
    /// Returns the lowest bottom edge among all descendants in t's local space, starting from 0, so
    /// the result is never above 0. Example: a child centred at y -100 with height 50 and pivot 0.5
    /// gives -125. Every descendant must have a RectTransform.
    /// </summary>
    public static float GetSmallestYInChildren(Transform t) {

        // Forces a layout pass so positions and text bounds are current before they are read.
        Canvas.ForceUpdateCanvases();

        float low = 0.0f;
        float lowCandidate = 0.0f;

        // Each position is taken in t's frame, so nested objects compare with direct children.
        GameObject[] objects = t.gameObject.GetDescendants().ToArray();

        Text text;

        foreach (GameObject go in objects) {

            float y = t.InverseTransformPoint(go.transform.position).y;
            lowCandidate = y - (go.transform as RectTransform).sizeDelta.y * (go.transform as RectTransform).pivot.y;
            text = go.GetComponent<Text>();
            if (text != null) {
                // A text's bottom uses its rendered text height rather than its rect height, so
                // text overflowing its rect still counts.
                lowCandidate = y - text.textBounds.size.y * (go.transform as RectTransform).pivot.y;
            } else {
                lowCandidate = y - (go.transform as RectTransform).sizeDelta.y * (go.transform as RectTransform).pivot.y;
            }

            if (lowCandidate < low) {
                low = lowCandidate;
            }
        }

        return low;
    }

    /// <summary>
    /// Creates an object containing all our content-elements (texts, images, drops, ...).
    /// </summary>
    /// <returns>The import container.</returns>
    /// <param name="goName">Go name.</param>
    /// <param name="parent">Parent.</param>
    public static GameObject CreateElementContainer(string goName, GameObject parent, Vector3 localPosition, float width) {
        // The prefab copy is parented first and then given its local position, so the position is
        // in the parent's space; width is fixed and height starts at 0.
        GameObject wrapper = UnityEngine.Object.Instantiate(ContentImportPrefabs.Instance._dummyElementContainer);
        wrapper.name = goName;
        wrapper.transform.SetParent(parent.transform);

        RectTransform rt = wrapper.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(width, 0.0f);
        rt.localPosition = localPosition;
        return wrapper;
    }

    public static GameObject CreateGameObject(string name, GameObject parentGO) {
        GameObject go = new GameObject(name);

        // Without a parent the object stays at the scene root.
        if (parentGO != null) {
            UnityQuery.GameObjects.SetParent(go, parentGO);
        }
        return go;
    }

    /// <summary>
    /// Adds each component only when absent, then always sets vertical fit to preferred size, so a
    /// second call adds nothing new.
    /// </summary>
    static void AddVerticalFloatLayoutTools(GameObject go) {


        RepositionSiblingsOnChange r = go.GetComponent<RepositionSiblingsOnChange>();
        ContentSizeFitter csf = go.GetComponent<ContentSizeFitter>();

        if (r == null) {
            go.AddComponent<RepositionSiblingsOnChange>();
        }
        if (csf == null) {
            csf = go.AddComponent<ContentSizeFitter>();
        }

        csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    // TMPro
    private static GameObject CreateDefaultTextTMP(GameObject parentGO, Text referenceText) {

        // Without a reference text the prefab's own styling is kept.
        GameObject txt = GameObject.Instantiate(ContentImportPrefabs.Instance._dummyTextTMPImportPrefab);
        txt.transform.SetParent(parentGO.transform);

        // try copying some values from the reference-element
        if (referenceText != null) {
            Text text = txt.GetComponent<Text>();
            text.fontSize = referenceText.fontSize;
            text.fontStyle = referenceText.fontStyle;
            text.lineSpacing = referenceText.lineSpacing;
            text.color = referenceText.color;
            text.font = referenceText.font;
            text.alignment = referenceText.alignment;
            text.enableWordWrapping = referenceText.enableWordWrapping;
            text.enableKerning = referenceText.enableKerning;
        }

        return txt;
    }

    // TMPro
    private static void AddDataChunksAndLinksToTextButtonsTMP(GameObject go, List<TextContent> textContents) {
        // check clickable (=link) first to prevent overwritten data-chunks
        for (int i = 0; i < textContents.Count; i++) {

            TextContent textContent = textContents[i];

            if (textContent is TextContentClickable) {
                TextContentClickable tcp = textContent as TextContentClickable;

                // Deactivating around AddComponent lets the link ids be set before the new
                // component's Awake and OnEnable run on reactivation.
                go.SetActive(false);
                Orwell.Applications.TextLink tlink = go.AddComponent<Orwell.Applications.TextLink>();
                // Both the link id and the hash take the document link id.
                tlink._documentLinkId = tcp._documentLinkId;
                tlink._linkHash = tcp._documentLinkId;
                go.SetActive(true);


                // Lets the text receive pointer events for the link.
                go.GetComponent<TMPro.TextMeshProUGUI>().raycastTarget = true;
            }
        }

        for (int i = 0; i < textContents.Count; i++) {
            TextContent textContent = textContents[i];
            bool isVariable = (textContent is TextContentVariable);


            // && binds tighter than ||, so a part qualifies if it is draggable itself or a
            // variable holding an inner draggable; each qualifying part adds its own TextDataChunk
            // and ChunkBoxDrawing.
            if (textContent is TextContentDraggable || isVariable && (textContent as TextContentVariable)._innerTextContentDraggable != null) {
                TextContentDraggable innerTcd = isVariable ? (textContent as TextContentVariable)._innerTextContentDraggable : textContent as TextContentDraggable;

                TextDataChunk tdc = go.AddComponent<TextDataChunk>();
                tdc.Id = innerTcd.DataChunkId;
                // The part keeps a reference to the component made for it.
                innerTcd.DataChunk = tdc;


                ChunkBoxDrawing cbd = go.AddComponent<ChunkBoxDrawing>();
                cbd._chunkId = tdc.Id;

                go.GetComponent<TMPro.TextMeshProUGUI>().raycastTarget = true;


                // Boxes are drawn before the chunk is initialized.
                cbd.DrawChunkBoxes();
                tdc.Initialize();
            }
        }
    }

    // TMPro
    private static TMPro.TextMeshProUGUI CreateTextWithEventsTMP(UnityEngine.UI.Text oldText, string text) {

        // A UI.Text and a TextMeshProUGUI are both Graphics and cannot share one object, so
        // settings are read from a temporary copy after the original Text is destroyed; the copy
        // is destroyed at the end.
        GameObject textGo = oldText.gameObject;
        GameObject tmp = UnityEngine.Object.Instantiate(textGo); // copy it with properties
        UnityEngine.Object.DestroyImmediate(oldText); // destroy old one
        UnityEngine.UI.Text tmpText = tmp.GetComponent<UnityEngine.UI.Text>();
        TMPro.TextMeshProUGUI tmpProUGUI = textGo.AddComponent<TMPro.TextMeshProUGUI>();
        tmpProUGUI.text = text;
        tmpProUGUI.fontSize = tmpText.fontSize;
        tmpProUGUI.color = tmpText.color;
        tmpProUGUI.fontSize = tmpText.fontSize;
        tmpProUGUI.enableWordWrapping = true;
        tmpProUGUI.lineSpacing = tmpText.lineSpacing;
        UnityEngine.Object.DestroyImmediate(tmp);

        return tmpProUGUI;
    }

    /// <summary>
    /// Depth-first, each child before its own descendants: A with children B (holding C) and D
    /// yields B, C, D.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<GameObject> GetDescendants(this GameObject gameObject) {


        foreach (GameObject child in gameObject.GetChildren()) {

            yield return child;
            foreach (GameObject descendant in child.GetDescendants()) {
                yield return descendant;
            }
        }

    }

    public static System.Collections.Generic.IEnumerable<GameObject> GetChildren(this GameObject gameObject) {

        // Enumerating a Transform yields its direct children only.
        return gameObject.transform.Cast<Transform>().Select(child => child.gameObject);
    }

    #region Populate paragraphs


    // For use as a standalone method
    public static void PopulateTextAndImages(List<IInteractiveElement> paragraphsWithImages, GameObject documentGo,
        bool addFlowLayout, bool useImageDummies = true, string seperatorBetweenTextContents = "", bool createChunksAndLinks = true) {

        // Includes inactive texts; these fields are filled first, taken from the end of this
        // array.
        TMPro.TextMeshProUGUI[] references = documentGo.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
        int refsCount = references.Length;

        GameObject importedElementsContainer = null;
        Text referenceText = null;
        TMPro.TextMeshProUGUI usedTextRef;

        // Counts text paragraphs only. Example: with 2 existing texts and 3 text paragraphs, the
        // first fills references[1], the second references[0], the third a new text in the
        // container.
        int textParagraphIndex = 0;
        for (int i = 0; i < paragraphsWithImages.Count; i++) {
            IInteractiveElement paragraph = paragraphsWithImages[i];

            if (paragraph is ImageParagraph) {
                PopulateImageContent(paragraph as ImageParagraph, documentGo, ref importedElementsContainer, addFlowLayout, useImageDummies, createChunksAndLinks);
            } else if (paragraph is DropSlotParagraph) {

                PopulateDropSlotContent(paragraph as DropSlotParagraph, documentGo, ref importedElementsContainer, addFlowLayout, useImageDummies);

            } else if (paragraph is TextParagraph) {

                // first handle the existing text references, after that we have to create new ones
                if (textParagraphIndex < refsCount) {
                    // use the text-components from bottom up
                    usedTextRef = references[refsCount - textParagraphIndex - 1];
                } else {
                    // extra box container for our additional texts
                    if (importedElementsContainer == null) {

                        // An image or drop-slot dummy may have made the container already.
                        // Otherwise referenceText is the text filled by the previous text
                        // paragraph, so the container takes its x and width; it is null when the
                        // document had no texts and this is the first text paragraph, giving
                        // position zero and width 0.
                        float lowY = GetSmallestYInChildren(documentGo.transform);

                        // if there is no reference-text, use offset 0 y
                        Vector3 highestLeftPos = Vector3.zero;
                        float width = 0.0f;
                        if (referenceText != null) {
                            RectTransform textReferenceRt = referenceText.transform as RectTransform;
                            highestLeftPos = new Vector3(referenceText.transform.localPosition.x, lowY, 0.0f);
                            width = textReferenceRt.sizeDelta.x;
                        }

                        importedElementsContainer = CreateElementContainer("no txt_ label found", documentGo, highestLeftPos, width);
                    }

                    GameObject newTextGO = CreateDefaultTextTMP(importedElementsContainer, referenceText);

                    usedTextRef = newTextGO.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0];
                }
                // The filled text becomes the styling reference for the next created text and the
                // position reference for a later container.
                referenceText = PopulateTextContent(paragraph as TextParagraph, documentGo, usedTextRef, addFlowLayout, seperatorBetweenTextContents, createChunksAndLinks);

                textParagraphIndex++;
            }
        }
    }
    #endregion

    #region Populate Drop Slot
    public static void PopulateDropSlotContent(DropSlotParagraph slot, GameObject websiteGO, ref GameObject additionalObjectsContainer,
        bool addFlowLayout, bool useDummies) {

        // Transform.Find with a plain name looks only at direct children.
        Transform dropSlotT = websiteGO.transform.Find(slot.DropSlotId);
        // First active TextMeshPro text under the website's parent, which may lie inside the
        // website itself.
        TMPro.TextMeshProUGUI updateTextTypingLabel = websiteGO.transform.parent.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        // Looked up as "txt_error_" plus the slot id, e.g. "txt_error_slot1"; null when absent.
        Transform errorLabel = websiteGO.transform.Find("txt_error_" + slot.DropSlotId); // optional

        GameObject dropSlotGO;
        if (dropSlotT != null) {

            dropSlotGO = dropSlotT.gameObject;
        } else if (useDummies) {
            Debug.LogWarning("couldn't find drop slot, creating one with the name: " + slot.DropSlotId);

            if (additionalObjectsContainer == null) {
                // The container sits 120 units below the lowest content at x 0 with
                // READER_UI_DIMENSION_X width; the ref hands it back so later dummies and texts
                // reuse it.
                float lowY = GetSmallestYInChildren(websiteGO.transform) - 120.0f;

                additionalObjectsContainer = CreateElementContainer("no txt_ label found", websiteGO, new Vector3(0f, lowY, 0f), READER_UI_DIMENSION_X);
            }
            dropSlotGO = CreateDummyImage(slot.DropSlotId, additionalObjectsContainer);
        } else {
            // Without a slot and without dummies, nothing is added.
            return;
        }
        AddDropSlot(dropSlotGO, updateTextTypingLabel, errorLabel, slot.DropSlotId);

        if (addFlowLayout) {
            AddVerticalFloatLayoutTools(dropSlotGO);
        }
    }
    #endregion

    #region Populate Images
    public static void PopulateImageContent(ImageParagraph image, GameObject websiteGO, ref GameObject additionalObjectsContainer, 
        bool addFlowLayout, bool useDummies, bool createChunksAndLinks) {

        Transform imageT = websiteGO.transform.Find(image.ImageId);
        GameObject imageGO;
        if (imageT != null) {

            imageGO = imageT.gameObject;
        } else if (useDummies) {
            Debug.LogWarning("couldn't find image, creating one with the name: " + image.ImageId);

            if (additionalObjectsContainer == null) {
                float lowY = GetSmallestYInChildren(websiteGO.transform) - 120.0f;

                additionalObjectsContainer = CreateElementContainer("no txt_ label found", websiteGO, new Vector3(0f, lowY, 0f), READER_UI_DIMENSION_X);
            }
            imageGO = CreateDummyImage(image.ImageId, additionalObjectsContainer);
        } else {
            return;
        }

        // if there is evidence, make it draggable
        if(createChunksAndLinks) {
            if (image.CanBeDragged()) {
                MakeImageDraggable(imageGO, image);
            }
            // AddLinkToImage returns early for a null target, so then no link or outline is added.
            if (image.CanBeClicked()) {
                AddLinkToImage(imageGO, image.LinkTargetDocumentId);
            }
        }

        // Runs whether or not chunks and links are created.
        if (image.ImageId.ToLower() == CHAR_PLAYER_IMAGE_ID) {

            if(imageGO.GetComponent<PlayerAvatar>() == null) {
                imageGO.AddComponent<PlayerAvatar>();
            } else {
                Debug.LogWarning("Skipped adding a PlayerAvatar component, because there already is such.");
            }
        }

        if (addFlowLayout) {
            AddVerticalFloatLayoutTools(imageGO);
        }
    }

    static GameObject CreateDummyImage(string imageId, GameObject parent) {
        GameObject img = UnityEngine.Object.Instantiate(ContentImportPrefabs.Instance._dummyImagePrefab);
        img.transform.SetParent(parent.transform);
        // Example: id "img_1" names the copy "<prefab name>(Clone) 'img_1'".
        img.name = img.name + " '" + imageId + "'";
        return img;
    }

    private static void MakeImageDraggable(GameObject go, ImageParagraph imageParagraph) {

        ImageDataChunk idc = go.AddComponent<ImageDataChunk>();


        go.name = go.name + " (chunk: '" + imageParagraph.DataChunkId + "')";

        idc.Id = imageParagraph.DataChunkId;

        idc.Initialize();
        // The first Image in the object or its children, inactive ones included, becomes a raycast
        // target; at least one Image must exist.
        go.GetComponentsInChildren<Image>(true)[0].raycastTarget = true;
    }

    private static void AddLinkToImage(GameObject child, string documentId) {
        if (documentId == null) {
            return;
        }

        DocumentImageButtonLink linker = child.AddComponent<DocumentImageButtonLink>();
        linker._documentLinkId = documentId;

        Outline outline = child.AddComponent<Outline>();
        // An 8-unit outline in the link colour surrounds the linked image.
        outline.effectColor = TextLink.LINK_COLOR;
        outline.effectDistance = new Vector2(8.0f, 8.0f);
        child.GetComponentsInChildren<Image>(true)[0].raycastTarget = true;
    }

    private static void AddDropSlot(GameObject go, Text referenceUpdateTextTypingLabel, Transform errorLabel, string dropSlotId) {
        // The previous active state is restored afterwards, so an inactive slot stays inactive.
        bool wasActive = go.activeSelf;
        go.SetActive(false); // UpdateDrop registers under its id when it wakes
        UpdateDrop drop = go.AddComponent<UpdateDrop>();
        drop._dropId = dropSlotId;
        drop._updateTextLabel = referenceUpdateTextTypingLabel;
        drop._errorLabelObject = errorLabel != null ? errorLabel.gameObject : null;
        drop._loadingAnimation = go.GetComponentInChildren<DropSlotCircleAnimation>(true);
        // Called while the object is still inactive, before the component wakes.
        drop.SetDocument();
        go.SetActive(wasActive);

        Outline outline = go.AddComponent<Outline>();
        outline.effectColor = UPDATE_DROP_OUTLINE_COLOR;
        outline.effectDistance = new Vector2(UPDATE_DROP_OUTLINE_WIDTH, UPDATE_DROP_OUTLINE_WIDTH);
    }
    #endregion

    #region Populate TextContent
    private static TMPro.TextMeshProUGUI PopulateTextContent(TextParagraph paragraph, GameObject parent, TMPro.TextMeshProUGUI text,
        bool addFlowLayout, string seperatorBetweenTextContents, bool createChunksAndLinks = true) {


        // Fills the text and returns the same component.
        TMPro.TextMeshProUGUI refTMP = PopulateTextComponent(paragraph, text, createChunksAndLinks);

        if (addFlowLayout) {
            // Trace: on a text without a fitter, this new fitter is the one
            // AddVerticalFloatLayoutTools finds, so none is duplicated; after the forced layout
            // pass it is destroyed, leaving the height at the computed preferred value and no
            // fitter behind.
            ContentSizeFitter csf = text.gameObject.AddComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            AddVerticalFloatLayoutTools(text.gameObject);

            // update, so its size does not collide with the next element
            Canvas.ForceUpdateCanvases();

            UnityEngine.Object.DestroyImmediate(csf);
        }

        return refTMP;
    }

    private static TMPro.TextMeshProUGUI PopulateTextComponent(TextParagraph paragraph, TMPro.TextMeshProUGUI textComponent, bool createChunksAndLinks) {

        textComponent.text = paragraph.Text;

        if (createChunksAndLinks) {
            if (paragraph.CanBeInteractedWith()) {
                textComponent.ForceMeshUpdate(); // needed to update charater-indicies of characterinfo for each character, or all zero values otherwise
                AddDataChunksAndLinksToTextButtonsTMP(textComponent.gameObject, paragraph._textContents);
            }
        } else {

            // Without chunk creation, chunks already on the text or its children are reset to
            // their initial colors instead.
            TextDataChunk[] chunks = textComponent.gameObject.GetComponentsInChildren<TextDataChunk>(true);
            if (chunks != null) {
                for (int i = 0; i < chunks.Length; i++) {
                    chunks[i].SetInitialColors();
                }
            }
        }

        return textComponent;

    }

    #endregion
    #endregion

    #region Helper to clean up Filenames
    public static string CleanFileName(string fileName) {
        // Removes every character that is invalid in a file name on the current platform; e.g.
        // "a/b.txt" becomes "ab.txt".
        return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
    }
    #endregion Helper
    

    #region LearngameEditor Picture-Textures saving
    /// <summary>
    /// Saves a texture to a specific path
    /// </summary>
    /// <param name="path">path relative to Application.dataPath</param>
    /// <param name="tex"></param>
    /// <param name="name"></param>
    public static void SaveTextureIntoFolder(string path, Texture2D tex, string name) {
        // Encode texture into PNG
        byte[] bytes = tex.EncodeToPNG();
        // The parts are joined with no separator added, so path needs leading and trailing
        // slashes: "/Pics/" and "cat" give dataPath + "/Pics/cat.png". An existing file is
        // overwritten.
        File.WriteAllBytes(Application.dataPath + path + name + ".png", bytes);
    }

    /// <summary>
    /// Add a count number if name without count number already exists
    /// </summary>
    /// <param name="path"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static string UniqueFileName(string path, int count = 0) {
        // Count 0 checks the path itself; each later count tries "dir\name_count.ext" and recurses
        // until a free name turns up. Example: if "C:\p\img.png" and "C:\p\img_1.png" exist, the
        // result is "C:\p\img_2.png".
        if (count == 0) {
            if (!File.Exists(path)) {
                return path;
            }
        } else {
            string a = string.Format("{0}\\{1}_{2}{3}", Path.GetDirectoryName(path),
                Path.GetFileNameWithoutExtension(path), count, Path.GetExtension(path));
            if (!File.Exists(a)) {

                return a;
            }
        }
        count++;
        return UniqueFileName(path, count);
    }
    #endregion
}
