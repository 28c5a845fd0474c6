// Stand-in for the TextMesh Pro text renderer (TMPro): the text component. The text is laid out with
// a fixed metric: each character fontSize * 0.5 wide, lines fontSize * 1.2 high plus the line spacing
// (in hundredths of the font size), wrapped at the rect's width when word wrapping is on, and cut at
// the rect's height in the Truncate mode, from the rect's top left corner. The rich-text tags b, i,
// u, s, color, #rrggbb and link are no characters; any other text between angle brackets is shown
// as it stands. The layout is redone on ForceMeshUpdate, and when it is read after the text, its
// settings or the rect's size changed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Lays text out from its character count alone, with no font glyphs, and hands textInfo,
    /// textBounds and the overflow index from that one layout; only the Overflow and Truncate modes
    /// exist here, while TextMesh Pro also has Ellipsis, Masking, ScrollRect, Page and Linked.
    /// </summary>
    public enum TextOverflowModes { Overflow = 0, Truncate = 3 }

    /// <summary>
    /// Only Normal exists in this stub; TextMesh Pro's styles are flags such as Bold and Italic.
    /// </summary>
    public enum FontStyles { Normal = 0 }

    /// <summary>
    /// Only the top left alignment exists here, with TextMesh Pro's value for it.
    /// </summary>
    public enum TextAlignmentOptions { TopLeft = 257 }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : Graphic
    {
        private const float CharacterWidth = 0.5f, LineHeightFactor = 1.2f, Tolerance = 0.001f;
        private static readonly string[] ColorNames = { "red", "blue", "black", "green", "white", "orange", "purple", "yellow" };

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode;

        [NonSerialized] private bool _dirty = true;
        [NonSerialized] private Vector2 _laidOutSize;
        [NonSerialized] private TMP_TextInfo _textInfo;
        [NonSerialized] private Bounds _textBounds;
        [NonSerialized] private int _firstOverflowCharacterIndex = -1;

        public string text
        {
            get { return m_text; }
            set
            {
                value = value ?? string.Empty;
                if (m_text == value) return;
                m_text = value;
                _dirty = true;
            }
        }

        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; _dirty = true; } }
        /// <summary>
        /// Style, font, alignment and kerning are only stored and never read by the layout, while
        /// in TextMesh Pro they change where characters land.
        /// </summary>
        public FontStyles fontStyle { get; set; }
        public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; _dirty = true; } }
        public TMP_FontAsset font { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableWordWrapping { get { return m_enableWordWrapping; } set { m_enableWordWrapping = value; _dirty = true; } }
        public bool enableKerning { get; set; } = true;
        public TextOverflowModes overflowMode { get { return m_overflowMode; } set { m_overflowMode = value; _dirty = true; } }

        public TMP_TextInfo textInfo { get { Refresh(); return _textInfo; } }

        /// <summary>The box around the visible characters.</summary>
        public Bounds textBounds { get { Refresh(); return _textBounds; } }

        /// <summary>The first character that lies beyond the rect (below it, or right of it without
        /// word wrapping), or -1.</summary>
        public int firstOverflowCharacterIndex { get { Refresh(); return _firstOverflowCharacterIndex; } }

        /// <summary>The width of the longest line without wrapping.</summary>
        public float preferredWidth
        {
            get { return Generate(float.PositiveInfinity, float.PositiveInfinity, false, false).chars.Where(c => c.isVisible).Select(c => c.xAdvance).DefaultIfEmpty(0f).Max(); }
        }

        /// <summary>The height of all lines, wrapped at the rect's width.</summary>
        public float preferredHeight
        {
            get { return LineCount(Generate(rectTransform.rect.width, float.PositiveInfinity, m_enableWordWrapping, false)) * LineHeight; }
        }

        /// <summary>
        /// Redoes only the layout, builds no mesh and takes no arguments, unlike TextMesh Pro's
        /// version, which regenerates the mesh and has optional flags.
        /// </summary>
        public void ForceMeshUpdate()
        {
            Layout();
        }

        private float LineHeight { get { return m_fontSize * LineHeightFactor + m_lineSpacing * 0.01f * m_fontSize; } }

        private void Refresh()
        {
            if (_dirty || _textInfo == null || rectTransform.rect.size != _laidOutSize) Layout();
        }

        private sealed class Run
        {
            public readonly List<TMP_CharacterInfo> chars = new List<TMP_CharacterInfo>();
            public readonly List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            public int firstOverflow = -1;
        }

        private static int LineCount(Run run)
        {
            return run.chars.Count == 0 ? 0 : run.chars[run.chars.Count - 1].lineNumber + 1;
        }

        /// <summary>Places the characters on lines, x measured from the line's start.</summary>
        private Run Generate(float width, float height, bool wrap, bool truncate)
        {
            var run = new Run();
            float advance = m_fontSize * CharacterWidth, lineHeight = LineHeight;
            string s = m_text;
            int line = 0, lineStart = 0, breakAt = -1;
            float x = 0f;
            TMP_LinkInfo? link = null;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '<')
                {
                    int end = s.IndexOfAny(new[] { '<', '>' }, i + 1);
                    if (end > i && s[end] == '>' && ParseTag(s.Substring(i + 1, end - i - 1), i + 1, run, ref link))
                    {
                        i = end;
                        continue;
                    }
                }
                int index = run.chars.Count;
                bool whiteSpace = char.IsWhiteSpace(c);
                if (!whiteSpace && x + advance > width + Tolerance && index > lineStart)
                {
                    if (wrap)
                    {
                        // the word goes down whole, unless it started the line
                        lineStart = breakAt >= lineStart ? breakAt + 1 : index;
                        line++;
                        x = 0f;
                        for (int k = lineStart; k < index; k++)
                        {
                            TMP_CharacterInfo moved = run.chars[k];
                            moved.lineNumber = line;
                            moved.origin = x;
                            moved.xAdvance = x += advance;
                            run.chars[k] = moved;
                        }
                    }
                    else
                    {
                        if (run.firstOverflow == -1) run.firstOverflow = index;
                        if (truncate) break;
                    }
                }
                if (!whiteSpace && (line + 1) * lineHeight > height + Tolerance && run.firstOverflow == -1)
                {
                    int first = lineStart;
                    while (first < index && !run.chars[first].isVisible) first++;
                    run.firstOverflow = first;
                    if (truncate)
                    {
                        run.chars.RemoveRange(lineStart, index - lineStart);
                        break;
                    }
                }
                float w = c == '\n' ? 0f : advance;
                run.chars.Add(new TMP_CharacterInfo { lineNumber = line, isVisible = !whiteSpace, origin = x, xAdvance = x + w });
                x += w;
                if (c == '\n')
                {
                    line++;
                    lineStart = index + 1;
                    x = 0f;
                }
                else if (whiteSpace) breakAt = index;
            }
            int count = run.chars.Count;
            run.links.RemoveAll(l => l.linkTextfirstCharacterIndex >= count && l.linkTextLength > 0);
            for (int k = 0; k < run.links.Count; k++)
            {
                TMP_LinkInfo l = run.links[k];
                l.linkTextLength = Math.Min(l.linkTextLength, count - l.linkTextfirstCharacterIndex);
                run.links[k] = l;
            }
            return run;
        }

        /// <summary>Whether the text between '&lt;' and '&gt;' is a tag; start is its index in the text.</summary>
        private bool ParseTag(string tag, int start, Run run, ref TMP_LinkInfo? link)
        {
            int eq = tag.IndexOf('=');
            string name = (eq < 0 ? tag : tag.Substring(0, eq)).ToLowerInvariant();
            string value = eq < 0 ? null : tag.Substring(eq + 1);
            switch (name)
            {
                case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s": case "/color":
                    return value == null;
                case "color":
                    return value != null && (IsHexColor(value) || ColorNames.Contains(value.Trim('"').ToLowerInvariant()));
                case "link":
                    if (string.IsNullOrEmpty(value)) return false;
                    int idStart = start + eq + 1;
                    if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    {
                        value = value.Substring(1, value.Length - 2);
                        idStart++;
                    }
                    link = new TMP_LinkInfo
                    {
                        linkId = value,
                        hashCode = TMP_TextUtilities.GetSimpleHashCode(value),
                        linkIdFirstCharacterIndex = idStart,
                        linkIdLength = value.Length,
                        linkTextfirstCharacterIndex = run.chars.Count
                    };
                    return true;
                case "/link":
                    if (value != null) return false;
                    if (link.HasValue)
                    {
                        TMP_LinkInfo l = link.Value;
                        l.linkTextLength = run.chars.Count - l.linkTextfirstCharacterIndex;
                        run.links.Add(l);
                        link = null;
                    }
                    return true;
                // Tags that TextMesh Pro applies, such as size or sprite, land here and are shown
                // as plain characters in this stub.
                default:
                    return value == null && IsHexColor(name);
            }
        }

        private static bool IsHexColor(string s)
        {
            int digits = s.Length - 1;
            return s.Length > 0 && s[0] == '#' && (digits == 3 || digits == 4 || digits == 6 || digits == 8) && s.Skip(1).All(Uri.IsHexDigit);
        }

        /// <summary>Lays the text out in the rect and fills textInfo.</summary>
        private void Layout()
        {
            Rect rect = rectTransform.rect;
            _laidOutSize = rect.size;
            _dirty = false;
            Run run = Generate(rect.width, rect.height, m_enableWordWrapping, m_overflowMode == TextOverflowModes.Truncate);
            float lineHeight = LineHeight;
            var chars = run.chars.ToArray();
            Vector3 min = Vector3.zero, max = Vector3.zero;
            bool any = false;
            for (int k = 0; k < chars.Length; k++)
            {
                float ascender = rect.yMax - chars[k].lineNumber * lineHeight, descender = ascender - lineHeight;
                chars[k].origin += rect.xMin;
                chars[k].xAdvance += rect.xMin;
                chars[k].bottomLeft = new Vector3(chars[k].origin, descender);
                chars[k].topRight = new Vector3(chars[k].xAdvance, ascender);
                if (!chars[k].isVisible) continue;
                if (!any) { min = chars[k].bottomLeft; max = chars[k].topRight; any = true; }
                min = new Vector3(Mathf.Min(min.x, chars[k].origin), Mathf.Min(min.y, descender));
                max = new Vector3(Mathf.Max(max.x, chars[k].xAdvance), Mathf.Max(max.y, ascender));
            }
            _textBounds = new Bounds((min + max) * 0.5f, max - min);
            _firstOverflowCharacterIndex = run.firstOverflow;
            _textInfo = new TMP_TextInfo
            {
                characterInfo = chars,
                linkCount = run.links.Count,
                linkInfo = run.links.ToArray()
            };
        }
    }

    /// <summary>
    /// Adds nothing here; TextMesh Pro's UI text draws its mesh through a CanvasRenderer.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
    }
}
