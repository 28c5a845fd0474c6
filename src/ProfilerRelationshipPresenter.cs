/*
 * Nodes and lines live under the scroll rect's content, with nodes keyed by person id.
 * CreatePersonBookmark puts a node in the next grid slot and then re-checks every node's entries
 * for links. RemoveGraphNodes takes a node and its lines away, and the other methods change the
 * look or position of existing nodes. Methods that index _nodes directly expect the person to have
 * a node; the rest do nothing for unknown ids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Orwell.Applications;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The relationship graph of the profiler: a bookmark node per unlocked person, laid out in rows
/// inside the scroll rect's content, and a line between two persons in it when one's contacts or
/// relationship entries name the other's id.
/// </summary>
public class ProfilerRelationshipPresenter : MonoBehaviour
{
    public ScrollRect _scrollRect;
    public ProfilerPersonNode _personNodePrefab;
    public Image _edgePrefab;
    public float _nodeSpacing = 250f;
    public int _nodesPerRow = 5;

    private class Edge
    {
        public string From;
        public string To;
        public Image Line;
    }

    private readonly Dictionary<string, ProfilerPersonNode> _nodes = new Dictionary<string, ProfilerPersonNode>();
    private readonly List<Edge> _edges = new List<Edge>();
    /// <summary>
    /// Counts every node ever created and is not lowered by RemoveGraphNodes. A removed node's slot
    /// therefore stays empty and later nodes take further slots.
    /// </summary>
    private int _nodesCreated;
    private Coroutine _centering;

    public void CreatePersonBookmark(Person person)
    {
        // A second call for the same id keeps the existing node, so each person has at most one.
        if (_nodes.ContainsKey(person.Id))
        {
            return;
        }

        // Slot n sits at column n % _nodesPerRow and row n / _nodesPerRow, with rows going down.
        // With 5 per row and 250 spacing, the seventh node (n = 6) lands at (250, -250).
        ProfilerPersonNode node = Instantiate(_personNodePrefab, _scrollRect.content);
        node.name = person.Id;
        ((RectTransform)node.transform).anchoredPosition = new Vector2(_nodesCreated % _nodesPerRow * _nodeSpacing, -(_nodesCreated / _nodesPerRow) * _nodeSpacing);
        _nodesCreated++;
        node._nameLabel.text = person.GetKnownName();
        node._newPersonIndicator.SetActive(false);
        node._targetIndicator.SetActive(person.IsTarget);
        // The Profile component is looked up on this object when the button is clicked, so it has
        // to sit beside the presenter.
        node._button.onClick.AddListener(() => GetComponent<Profile>().OpenProfile(person));
        _nodes.Add(person.Id, node);

        List<Person.DataEntry> portraits = person.GetData(Person.BaseData.Portrait);
        // Only the newest portrait entry is passed. With none, the empty name makes the node use
        // the relationship bookmark default.
        UpdateBookmarkImage(person.Id, portraits != null && portraits.Count > 0 ? portraits[0].Text : string.Empty, person.DefaultPortraitRelationshipBookmark);

        // Every node is rechecked, not just the new one, because older persons' entries may name
        // the new id only now that it has a node. ToList copies the keys before the loop.
        foreach (string id in _nodes.Keys.ToList())
        {
            Person other = Cosmos.GetInstance().GetPerson(id);
            CreateGraphEdges(id, other.GetData(Person.BaseData.Contacts).Concat(other.GetData(Person.BaseData.Relationship)).ToList());
        }
    }

    /// <summary>
    /// Shows the name the player knows on the person's node.
    /// </summary>
    public void UpdateBookmarkName(Person person)
    {
        ProfilerPersonNode node;
        if (_nodes.TryGetValue(person.Id, out node))
        {
            node._nameLabel.text = person.GetKnownName();
        }
    }

    public void PlayNewPersonAnimation(Person person)
    {
        _nodes[person.Id]._newPersonIndicator.SetActive(true);
    }

    public void StopNewPersonAnimation(Person person)
    {
        ProfilerPersonNode node;
        if (_nodes.TryGetValue(person.Id, out node))
        {
            node._newPersonIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// Scrolls the graph so that the person's node is in the middle of the view.
    /// </summary>
    public void CenterPerson(Person person, bool animated, float duration)
    {
        ProfilerPersonNode node;
        if (!_nodes.TryGetValue(person.Id, out node))
        {
            return;
        }

        // Content is shifted by the negative of the node's offset inside it, so the node lands on
        // the point the content's anchored position is measured from.
        Vector2 target = -((RectTransform)node.transform).anchoredPosition;
        // Any running centering is stopped first, even for an instant jump, so two moves never
        // fight over the content.
        if (_centering != null)
        {
            StopCoroutine(_centering);
            _centering = null;
        }
        if (animated)
        {
            _centering = StartCoroutine(MoveContent(target, duration));
        }
        else
        {
            _scrollRect.content.anchoredPosition = target;
        }
    }

    private IEnumerator MoveContent(Vector2 target, float duration)
    {
        Vector2 start = _scrollRect.content.anchoredPosition;
        // A zero or negative duration skips the loop. The closing assignment snaps to the target,
        // which the loop's fractions stop short of.
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            _scrollRect.content.anchoredPosition = Vector2.Lerp(start, target, time / duration);
            yield return null;
        }
        _scrollRect.content.anchoredPosition = target;
        _centering = null;
    }

    /// <summary>
    /// Removes the person's node and every line to it.
    /// </summary>
    public void RemoveGraphNodes(string personId)
    {
        ProfilerPersonNode node;
        if (_nodes.TryGetValue(personId, out node))
        {
            Destroy(node.gameObject);
            _nodes.Remove(personId);
        }
        // The matches are copied with ToList because removing from _edges while the query still
        // enumerates it would throw.
        foreach (Edge edge in _edges.Where(e => e.From == personId || e.To == personId).ToList())
        {
            Destroy(edge.Line.gameObject);
            _edges.Remove(edge);
        }
    }

    /// <summary>
    /// Adds a line from the person to every person in the graph whose id one of the entries names.
    /// </summary>
    public void CreateGraphEdges(string personId, List<Person.DataEntry> data)
    {
        ProfilerPersonNode from;
        if (data == null || !_nodes.TryGetValue(personId, out from))
        {
            return;
        }

        foreach (KeyValuePair<string, ProfilerPersonNode> other in _nodes)
        {
            // Matching is a substring test: an entry counts if its text contains the other id
            // anywhere. Pairs already joined in either direction are skipped, so each pair gets
            // one line.
            if (other.Key == personId || HasEdge(personId, other.Key) || !data.Any(entry => entry.Text.Contains(other.Key)))
            {
                continue;
            }

            Vector2 a = ((RectTransform)from.transform).anchoredPosition;
            Vector2 b = ((RectTransform)other.Value.transform).anchoredPosition;
            Image line = Instantiate(_edgePrefab, _scrollRect.content);
            line.transform.SetAsFirstSibling();
            // The line is centred between the two nodes, stretched to their distance and turned to
            // their angle. For example, from (0, 0) to (250, -250) gives centre (125, -125),
            // length about 353.6 and an angle of -45 degrees.
            line.rectTransform.anchoredPosition = (a + b) * 0.5f;
            line.rectTransform.sizeDelta = new Vector2(Vector2.Distance(a, b), line.rectTransform.sizeDelta.y);
            line.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg);
            _edges.Add(new Edge { From = personId, To = other.Key, Line = line });
        }
    }

    private bool HasEdge(string personId, string otherPersonId)
    {
        return _edges.Any(e => (e.From == personId && e.To == otherPersonId) || (e.From == otherPersonId && e.To == personId));
    }

    public void SetAsTargetPerson(Person person)
    {
        _nodes[person.Id]._targetIndicator.SetActive(true);
    }

    public void ScaleLerpPersonsNode(Person person, Vector3 from, Vector3 to, float duration)
    {
        ProfilerPersonNode node;
        if (_nodes.TryGetValue(person.Id, out node))
        {
            StartCoroutine(Scale(node.transform, from, to, duration));
        }
    }

    private IEnumerator Scale(Transform node, Vector3 from, Vector3 to, float duration)
    {
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            node.localScale = Vector3.Lerp(from, to, time / duration);
            yield return null;
        }
        node.localScale = to;
    }

    /// <summary>
    /// Shows the portrait from Resources/Portraits on the person's node, or the default portrait
    /// when there is none.
    /// </summary>
    public void UpdateBookmarkImage(string personId, string portrait, Sprite defaultPortrait)
    {
        ProfilerPersonNode node;
        if (!_nodes.TryGetValue(personId, out node))
        {
            return;
        }
        // An empty name skips the load, and a name with no sprite under that path also falls back
        // to the default.
        Sprite sprite = string.IsNullOrEmpty(portrait) ? null : Resources.Load<Sprite>("Portraits/" + portrait);
        node._portrait.sprite = sprite != null ? sprite : defaultPortrait;
    }

    public ScrollRect GetProfilerScrollRect()
    {
        return _scrollRect;
    }
}
