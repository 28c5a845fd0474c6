/*
 * Tests how tagged text turns into document content: parsing tags into text parts, laying
 * paragraphs, images and drop slots onto a page, and a text chunk's colour and boxes as its state
 * changes. The l tag becomes a document link, d a data chunk, v a variable and i an image, and
 * broken text gives null with a logged error. Layout reuses text and image objects already on the
 * page where names match and creates them otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Orwell.Applications;
using Orwell.Documents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class TextImportTests : EngineTest
{
    [Fact]
    public void TaggedTextIsLaidOutAsTextsLinksChunksImagesAndDropSlots()
    {
        Website page = null;
        TextMeshProUGUI existing = null;
        Engine.Build(() =>
        {
            WorldScene.ImportPrefabs();
            page = WorldScene.Document<Website>("page", new GameObject("reader").transform);
            // The first paragraph goes into this existing txt_body, and the second gets a text
            // object of its own.
            existing = WorldScene.Text(page.transform, "txt_body");
            new GameObject("image_a", typeof(Image)).transform.SetParent(page.transform, false);
            // image_a and slot1 exist beforehand, while image_b has no object of its own.
            new GameObject("slot1", typeof(Image)).transform.SetParent(page.transform, false);
        });

        var first = new TextParagraph();
        first.AddTextContents(FileImportTools.ParseXmlTextContents("Read <l id='doc2'>this</l> about <d id='c1'>the mayor</d> &amp; more."));
        var second = new TextParagraph();
        second.AddTextContents(FileImportTools.ParseXmlTextContents("Second part."));
        var elements = new List<IInteractiveElement>
        {
            first,
            new ImageParagraph { ImageId = "image_a", DataChunkId = "c2" },
            new ImageParagraph { ImageId = "image_b", LinkTargetDocumentId = "doc3" },
            new DropSlotParagraph { DropSlotId = "slot1" },
            second
        };

        FileImportTools.PopulateTextAndImages(elements, page.gameObject, true);

        // The link colour uses the short <# form and the chunk colour the full <color=# form;
        // &amp; comes out as &.
        Assert.StartsWith("Read <link=\"doc2\"><#" + TextLink.LINK_COLOR_HEX + ">this</color></link> about <link=\"c1\"><color=#", existing.text);
        Assert.EndsWith(">the mayor</color></link> & more.", existing.text);
        Assert.Equal("doc2", existing.GetComponent<TextLink>()._documentLinkId);
        TextDataChunk textChunk = existing.GetComponent<TextDataChunk>();
        Assert.Equal("c1", textChunk.Id);
        Assert.Single(textChunk.BackgroundButtons);
        // The chunk has one background box, hidden because the chunk is not discovered yet.
        Assert.False(textChunk.BackgroundButtons[0].gameObject.activeSelf);
        Assert.Same(page, textChunk.Document);
        // Laying out the text also registers the chunk in Cosmos, once.
        Assert.Same(textChunk, Cosmos.GetInstance().GetDataChunks("c1").Single());

        Assert.Equal("c2", page.GetComponentInChildren<ImageDataChunk>().Id);
        DocumentImageButtonLink imageLink = page.GetComponentInChildren<DocumentImageButtonLink>();
        Assert.Equal("doc3", imageLink._documentLinkId);
        // An object whose name contains image_b is created for the image that had none.
        Assert.Contains("image_b", imageLink.name);
        UpdateDrop drop = page.transform.Find("slot1").GetComponent<UpdateDrop>();
        Assert.Equal("slot1", drop._dropId);
        // The existing slot1 object gets the drop component and an outline.
        Assert.NotNull(drop.GetComponent<Outline>());

        TextMeshProUGUI added = page.GetComponentsInChildren<TextMeshProUGUI>().Single(t => t != existing);
        Assert.Equal("Second part.", added.text);
        // The added text carries RepositionSiblingsOnChange.
        Assert.NotNull(added.GetComponent<RepositionSiblingsOnChange>());
    }

    [Fact]
    public void EachTagBecomesItsPart()
    {
        List<TextContent> parts = FileImportTools.ParseXmlTextContents(
            "a<l id='d1'>b</l><d id='c1'>c</d><i id='img'/><v name='x'>e</v><v name='y'>f<d id='c2'>g</d></v>");

        Assert.Equal(new[] { typeof(TextContentSimple), typeof(TextContentClickable), typeof(TextContentDraggable), typeof(TextContentVariable), typeof(TextContentVariable) },
            parts.Select(p => p.GetType()));
        Assert.Equal("d1", ((TextContentClickable)parts[1])._documentLinkId);
        Assert.Equal("c1", ((TextContentDraggable)parts[2]).DataChunkId);

        var plainVariable = (TextContentVariable)parts[3];
        Assert.Equal("name", plainVariable._attributeKey);
        Assert.Equal("x", plainVariable._attributeValue);
        // A variable without a chunk inside keeps its attribute and its plain text.
        Assert.Null(plainVariable._innerTextContentDraggable);
        Assert.Equal("e", plainVariable.GetText());

        var chunkVariable = (TextContentVariable)parts[4];
        Assert.Equal("c2", chunkVariable._innerTextContentDraggable.DataChunkId);
        // A chunk nested in a variable is rendered as a chunk link in the normal chunk colour.
        Assert.Equal("<link=\"c2\"><color=#" + DataChunk.NORMAL_COLOR_HEX + ">g</color></link>", chunkVariable.GetText());
        var paragraph = new TextParagraph();
        paragraph.AddTextContents(parts);
        // The nested c2 is listed after c1, so the paragraph's chunk ids include those inside
        // variables.
        Assert.Equal(new[] { "c1", "c2" }, paragraph.GetChunkIds());

        var spaced = new TextParagraph();
        spaced.AddTextContents(FileImportTools.ParseXmlTextContents("<l id='d1'>b</l> <d id='c1'>c</d><i id='img'/>"));
        // RawText drops every tag and keeps the space between them, while the image adds nothing.
        Assert.Equal("b c", spaced.RawText);
    }

    [Fact]
    public void BrokenTextGivesNothingAndATwoAttributeElementNoLink()
    {
        // An unclosed tag makes the whole parse return null and log an error.
        Assert.Null(FileImportTools.ParseXmlTextContents("a <l id='x'>b"));
        Assert.Contains(Debug.Messages, m => m.text.StartsWith("Error reading xml"));

        // An element with two attributes still becomes a link, but without a target, and a message
        // is logged.
        var link = (TextContentClickable)FileImportTools.ParseXmlTextContents("<l id='x' class='y'>b</l>").Single();
        Assert.Null(link._documentLinkId);
        Assert.Contains(Debug.Messages, m => m.text == "There are more or less attributes in a node than 1.");
    }

    [Fact]
    public void ATextChunkIsColouredByItsStateAndShowsItsBoxesOnceDiscovered()
    {
        Website page = null;
        TextMeshProUGUI text = null;
        ChunkInfoWindowTool tool = null;
        Engine.Build(() =>
        {
            WorldScene.ImportPrefabs();
            tool = WorldScene.WindowTools();
            page = WorldScene.Document<Website>("page");
            text = WorldScene.ImportedText(page, "The <d id='c1'>mayor</d> lies.");
        });
        TextDataChunk chunk = text.GetComponent<TextDataChunk>();
        // Hex takes the six digits after the first <color=#, whose eight characters are skipped.
        string Hex() { return text.text.Substring(text.text.IndexOf("<color=#") + 8, 6); }

        Assert.Equal("FFFFFF", Hex());
        chunk.Unlock(ChunkState("c1"));
        // Unlocking alone leaves the chunk white with its box hidden.
        Assert.Equal("FFFFFF", Hex());
        Assert.False(chunk.BackgroundButtons[0].gameObject.activeSelf);

        // One frame marks it discovered, shows the box, sets the normal colour and counts one
        // unprocessed chunk.
        Engine.Frame();
        Assert.True(chunk.WasDiscovered);
        Assert.True(chunk.BackgroundButtons[0].gameObject.activeSelf);
        Assert.Equal(DataChunk.NORMAL_COLOR_HEX, Hex());
        Assert.Equal(1, page.UnprocessedChunkCount);

        chunk.ToggleChunkIgnore();
        Assert.Equal(DataChunk.IGNORE_COLOR_HEX, Hex());
        Assert.Equal(1, page.IgnoredChunkCount);
        // A second toggle turns the ignore off again.
        chunk.ToggleChunkIgnore();
        Assert.Equal(DataChunk.NORMAL_COLOR_HEX, Hex());

        Input.mousePosition = WorldScene.PositionOf(text, 5);
        chunk.OnPointerEnter(null);
        // Hovering over character 5 for one second opens the chunk window.
        Engine.RunFor(1f);
        Assert.NotNull(ToolTip.Instance.GetComponentInChildren<ChunkWindow>());

        // Once inserted, the chunk is white again and leaves the unprocessed count.
        Cosmos.GetInstance().MarkChunksInserted(chunk, "c1", false);
        Assert.Equal("FFFFFF", Hex());
        Assert.Equal(0, page.UnprocessedChunkCount);
    }
}
