using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The relationship graph of the profiler: a bookmark node per unlocked person and the edges of
/// their contacts and relationships, inside a scroll rect.
/// </summary>
public class ProfilerRelationshipPresenter : MonoBehaviour
{
    public ScrollRect _scrollRect;
    public GameObject _personNodePrefab;

    public void CreatePersonBookmark(Person person)
    {
        throw new System.NotImplementedException();
    }

    public void PlayNewPersonAnimation(Person person)
    {
        throw new System.NotImplementedException();
    }

    public void StopNewPersonAnimation(Person person)
    {
        throw new System.NotImplementedException();
    }

    public void CenterPerson(Person person, bool animated, float duration)
    {
        throw new System.NotImplementedException();
    }

    public void RemoveGraphNodes(string personId)
    {
        throw new System.NotImplementedException();
    }

    public void CreateGraphEdges(string personId, List<Person.DataEntry> data)
    {
        throw new System.NotImplementedException();
    }

    public void SetAsTargetPerson(Person person)
    {
        throw new System.NotImplementedException();
    }

    public void ScaleLerpPersonsNode(Person person, Vector3 from, Vector3 to, float duration)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateBookmarkImage(string personId, string portrait, Sprite defaultPortrait)
    {
        throw new System.NotImplementedException();
    }

    public ScrollRect GetProfilerScrollRect()
    {
        throw new System.NotImplementedException();
    }
}
