/*
 * Builds a chunk's window at run time out of generated label objects. Header, button and footer
 * rows stack downward in one container, and columns placed side by side hold rows that stack
 * downward. Callers add the header, columns, rows, buttons and footers and then call
 * AdjustLayoutToWindowWidth to size everything; FlipArrowToBottom reads the height set there, so
 * it must come after. Once hover bounds are given, every frame tests the pointer against that
 * polygon and asks the tool to close the window when the pointer leaves it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Orwell.Applications
{
    /// <summary>
    /// The window of a data chunk: a header, a column per person with the chunk's updates as rows,
    /// a button to disable or enable the chunk, and footers telling of conflicts, all coloured by its
    /// scheme. It closes once the pointer leaves the area of the window and its chunk.
    /// </summary>
    public class ChunkWindow : MonoBehaviour
    {
        public enum ColorScheme
        {
            ProfileUpdate,
            ConflictingUpdate,
            DataSubmitted,
            DataDisabled,
            DataInvalid,
            DataExpired
        }

        public GameObject _headerAndFooterContainer;
        public RectTransform _columnContainer;
        public Image _background;
        public Image _arrow;
        public float _columnWidth = 240f;
        public float _rowHeight = 28f;

        /// <summary>
        /// Columns are kept in the order they were added; rows always go into the last one.
        /// </summary>
        readonly List<RectTransform> _columns = new List<RectTransform>();
        /// <summary>
        /// Polygon vertices compared with Input.mousePosition, so they are in screen coordinates.
        /// It stays null until set, and with fewer than three points the window never closes by
        /// itself.
        /// </summary>
        Vector2[] _hoverBounds;

        /// <summary>
        /// ProfileUpdate and any value not listed fall to the default colour; HeaderText follows
        /// the same pattern.
        /// </summary>
        static Color SchemeColor(ColorScheme scheme)
        {
            switch (scheme)
            {
                case ColorScheme.ConflictingUpdate: return new Color32(0xE9, 0x4F, 0x9B, 0xFF);
                case ColorScheme.DataSubmitted: return new Color32(0x4F, 0xC2, 0x6E, 0xFF);
                case ColorScheme.DataDisabled: return new Color32(0x8A, 0x8A, 0x8A, 0xFF);
                case ColorScheme.DataInvalid: return new Color32(0x5C, 0x5C, 0x5C, 0xFF);
                case ColorScheme.DataExpired: return new Color32(0x3A, 0x3A, 0x3A, 0xFF);
                default: return new Color32(0x2F, 0xB4, 0xE9, 0xFF);
            }
        }

        static string HeaderText(ColorScheme scheme)
        {
            switch (scheme)
            {
                case ColorScheme.ConflictingUpdate: return "Conflicting profile update";
                case ColorScheme.DataSubmitted: return "Data submitted";
                case ColorScheme.DataDisabled: return "Data disabled";
                case ColorScheme.DataInvalid: return "Data invalid";
                case ColorScheme.DataExpired: return "Data expired";
                default: return "Profile update";
            }
        }

        TextMeshProUGUI AddLabel(Transform parent, string objectName, string text, float width)
        {
            var label = new GameObject(objectName, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            RectTransform rt = label.rectTransform;
            rt.SetParent(parent, false);
            rt.pivot = new Vector2(0f, 1f);
            rt.sizeDelta = new Vector2(width, _rowHeight);
            // The label is already parented, so childCount - 1 is its own index. With the top-left
            // pivot, the third row at _rowHeight 28 sits at y = -56.
            rt.localPosition = new Vector3(0f, -(parent.childCount - 1) * _rowHeight, 0f);
            label.text = text;
            return label;
        }

        /// <summary>
        /// A column must have been added before any row method runs; with an empty list the index
        /// -1 throws ArgumentOutOfRangeException.
        /// </summary>
        RectTransform CurrentColumn { get { return _columns[_columns.Count - 1]; } }

        public void SetDataBackgroundColor(ColorScheme scheme)
        {
            _background.color = SchemeColor(scheme);
        }

        public void SetArrowColor(ColorScheme scheme)
        {
            _arrow.color = SchemeColor(scheme);
        }

        public void AddHeader(ColorScheme scheme)
        {
            AddLabel(_headerAndFooterContainer.transform, "header", HeaderText(scheme), _columnWidth).color = SchemeColor(scheme);
        }

        void AddColumn(string objectName)
        {
            // The layout group brings a RectTransform, which this cast relies on.
            var column = (RectTransform)new GameObject(objectName, typeof(VerticalLayoutGroup)).transform;
            column.SetParent(_columnContainer, false);
            column.pivot = new Vector2(0f, 1f);
            // Each column starts one column width to the right of the previous one: the second
            // column, at 240, starts at x = 240.
            column.localPosition = new Vector3(_columns.Count * _columnWidth, 0f, 0f);
            _columns.Add(column);
        }

        public void AddTargetPersonDataColumn(ColorScheme scheme)
        {
            AddColumn("target person column");
        }

        public void AddSidePersonDataColumn(ColorScheme scheme)
        {
            AddColumn("side person column");
        }

        public void AddPortraitAndNameRow(ColorScheme scheme, string personId, string name)
        {
            TextMeshProUGUI label = AddLabel(CurrentColumn, "name " + personId, name, _columnWidth);
            var portrait = new GameObject("portrait " + personId, typeof(Image)).GetComponent<Image>();
            // The portrait is a child of the name label, so it moves with that row.
            portrait.rectTransform.SetParent(label.transform, false);
            portrait.sprite = PortraitManager.GetPortrait(personId);
            // Registration lets PortraitManager swap the sprite later; it is skipped when no
            // manager instance exists.
            if (PortraitManager.GetInstance() != null)
                PortraitManager.GetInstance().RegisterPortraitToBeUpdated(personId, portrait);
        }

        public void AddSidePersonNameRow(ColorScheme scheme, string personId, string name)
        {
            AddLabel(CurrentColumn, "name " + personId, name, _columnWidth);
        }

        public void AddDataRow(ColorScheme scheme, Person.BaseData field, string text)
        {
            // The row object is named after the field, so rows of different fields can be told
            // apart in the hierarchy.
            AddLabel(CurrentColumn, field.ToString(), text, _columnWidth);
        }

        void AddButton(string text, DataChunk chunk)
        {
            Button button = AddLabel(_headerAndFooterContainer.transform, text, text, _columnWidth).gameObject.AddComponent<Button>();
            // The lambda keeps the chunk. A click toggles its ignore flag and then closes this
            // window through the static tool, which must have been found by ApplicationManager.
            button.onClick.AddListener(() =>
            {
                chunk.ToggleChunkIgnore();
                ApplicationManager.ChunkInfoWindowTool.CloseWindow();
            });
        }

        public void AddDisableButton(DataChunk chunk, ColorScheme scheme)
        {
            AddButton("Disable", chunk);
        }

        public void AddEnableButton(DataChunk chunk)
        {
            AddButton("Enable", chunk);
        }

        public void AddMorePreciseDataFooter()
        {
            AddLabel(_headerAndFooterContainer.transform, "footer", "The profile already holds more precise data.", _columnWidth);
        }

        public void AddConflictFooter(string documentName, string linkId, DataChunk conflictChunk)
        {
            // The TextMeshPro link tag carries linkId, so a click on the word can be matched to
            // the conflicting chunk.
            AddLabel(_headerAndFooterContainer.transform, "footer", "Conflicts with a <link=" + linkId + ">datachunk</link> in " + documentName + ".", _columnWidth);
        }

        public void AddFormerConflictSolvedFooter(string documentName, string linkId, DataChunk conflictChunk)
        {
            AddLabel(_headerAndFooterContainer.transform, "footer", "A conflict with a <link=" + linkId + ">datachunk</link> in " + documentName + " was solved.", _columnWidth);
        }

        public void AddUnknownConflictFooter(int count)
        {
            AddLabel(_headerAndFooterContainer.transform, "footer", "Conflicts with " + count + " unknown datachunk(s).", _columnWidth);
        }

        public void AddUnknownConflictFooterAlreadySolved(int count)
        {
            AddLabel(_headerAndFooterContainer.transform, "footer", "A conflict with " + count + " unknown datachunk(s) was solved.", _columnWidth);
        }

        /// <summary>
        /// Sizes the window to its columns side by side, under the header and footer rows, and the
        /// header and footers to the window's width.
        /// </summary>
        public void AdjustLayoutToWindowWidth()
        {
            // The width is at least one column, even with none added; two columns give 480. The
            // row count is the tallest column's.
            float width = Mathf.Max(1, _columns.Count) * _columnWidth;
            int rows = 0;
            foreach (RectTransform column in _columns)
                rows = Mathf.Max(rows, column.childCount);
            Transform container = _headerAndFooterContainer.transform;
            // Each header, button and footer row is stretched to the full width, so it spans all
            // columns.
            foreach (Transform row in container)
                ((RectTransform)row).sizeDelta = new Vector2(width, _rowHeight);

            ((RectTransform)transform).sizeDelta = new Vector2(width, (container.childCount + rows) * _rowHeight);
            // The window's height is the header/footer rows plus the tallest column. For example,
            // with a header, a button and one footer (3) above 4 column rows, the height is 7 × 28
            // = 196 and the columns start 3 × 28 = 84 lower.
            _columnContainer.localPosition = new Vector3(_columnContainer.localPosition.x, -container.childCount * _rowHeight, 0f);
        }

        /// <summary>
        /// The arrow points down from the window's bottom edge to a chunk below.
        /// </summary>
        public void FlipArrowToBottom()
        {
            RectTransform arrow = _arrow.rectTransform;
            // Abs before negating keeps the arrow flipped when this is called more than once.
            arrow.localScale = new Vector3(arrow.localScale.x, -Mathf.Abs(arrow.localScale.y), arrow.localScale.z);
            // The arrow moves to the window's bottom edge, using the height that
            // AdjustLayoutToWindowWidth set.
            arrow.localPosition = new Vector3(arrow.localPosition.x, -((RectTransform)transform).sizeDelta.y, arrow.localPosition.z);
        }

        public void SetChunkWindowHoverBounds(Vector2[] bounds)
        {
            _hoverBounds = bounds;
        }

        void Update()
        {
            // Runs every frame, so the window closes on the first frame the pointer is outside the
            // polygon.
            if (_hoverBounds != null && _hoverBounds.Length > 2 && !Contains(_hoverBounds, Input.mousePosition))
                ApplicationManager.ChunkInfoWindowTool.CloseWindow();
        }

        /// <summary>
        /// Even-odd ray test: it counts the edges a rightward ray from the point crosses, and an
        /// odd count means inside.
        /// </summary>
        static bool Contains(Vector2[] polygon, Vector2 point)
        {
            bool inside = false;
            // j trails i, so the first pass tests the closing edge from the last vertex back to
            // the first.
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                // The first condition means the edge's two y values differ, so the division never
                // divides by zero. For square (0,0),(10,0),(10,10),(0,10) and point (5,5), only
                // the right edge at x = 10 lies right of 5, so there is one crossing and the point
                // is inside.
                if ((polygon[i].y > point.y) != (polygon[j].y > point.y)
                    && point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
                    inside = !inside;
            }
            return inside;
        }
    }
}
