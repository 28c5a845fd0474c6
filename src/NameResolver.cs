using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;

/// <summary>
/// Texts name persons by their ids (for example "CHAR_PLAYER"). The resolver writes each person's known
/// name in place of its id and remembers where (a NameOccurrence), so that the name can be written
/// again when it changes.
/// </summary>
public class NameResolver : MonoBehaviour
{
    static NameResolver _instance;

    readonly List<NameOccurrence> _occurrences = new List<NameOccurrence>();

    public static NameResolver Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<NameResolver>();
                if (_instance == null)
                    _instance = new GameObject("NameResolver").AddComponent<NameResolver>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The ids of the persons of the world as whole words, longest first.
    /// </summary>
    static Regex PersonIdPattern()
    {
        IEnumerable<string> ids = Cosmos.GetInstance()._persons.Select(p => p.Id).Where(id => !string.IsNullOrEmpty(id))
            .OrderByDescending(id => id.Length).Select(Regex.Escape);
        return new Regex("(?<![A-Za-z0-9_])(" + string.Join("|", ids) + ")(?![A-Za-z0-9_])");
    }

    /// <summary>
    /// Writes the known names in place of the person ids in the text field and registers those occurrences.
    /// </summary>
    public void RegisterAndUpdateNames(TextMeshProUGUI textField, NameOccurrence.DocumentType docType = NameOccurrence.DocumentType.Neither)
    {
        if (textField == null || string.IsNullOrEmpty(textField.text) || Cosmos.GetInstance()._persons.Count == 0)
            return;

        string text = textField.text;
        var result = new StringBuilder();
        int last = 0;
        foreach (Match match in PersonIdPattern().Matches(text))
        {
            result.Append(text, last, match.Index - last);
            string name = GetKnownName(match.Value);
            _occurrences.Add(new NameOccurrence
            {
                _textField = textField,
                _personId = match.Value,
                _currentNameText = name,
                _startIndex = result.Length,
                _length = name.Length,
                _docType = docType
            });
            result.Append(name);
            last = match.Index + match.Length;
        }
        result.Append(text, last, text.Length - last);
        textField.text = result.ToString();
    }

    /// <summary>
    /// Writes the current known name into each registered occurrence of the text field, then resolves
    /// any person id that is still in it.
    /// </summary>
    public void UpdateOccurences(TextMeshProUGUI textField, NameOccurrence.DocumentType docType)
    {
        if (textField == null)
            return;

        string text = textField.text;
        int shift = 0;
        foreach (NameOccurrence occurrence in _occurrences.Where(o => o._textField == textField).OrderBy(o => o._startIndex).ToList())
        {
            int start = occurrence._startIndex + shift;
            if (start + occurrence._length > text.Length || text.Substring(start, occurrence._length) != occurrence._currentNameText)
            {
                _occurrences.Remove(occurrence);
                continue;
            }
            string name = GetKnownName(occurrence._personId);
            text = text.Remove(start, occurrence._length).Insert(start, name);
            shift += name.Length - occurrence._length;
            occurrence._startIndex = start;
            occurrence._length = name.Length;
            occurrence._currentNameText = name;
        }
        textField.text = text;
        RegisterAndUpdateNames(textField, docType);
    }

    public void UnregisterOccurrences(TextMeshProUGUI textField)
    {
        _occurrences.RemoveAll(o => o._textField == textField || o._textField == null);
    }

    /// <summary>
    /// The person's known name, or the id itself for an id that names no person.
    /// </summary>
    public string GetKnownName(string personId)
    {
        Person person = Cosmos.GetInstance().GetPerson(personId);
        return person != null ? person.GetKnownName() : personId;
    }

    /// <summary>
    /// The text with every person id replaced by the person's new name if one is given, else its known name.
    /// </summary>
    public string GetUpdatedNames(string text, Dictionary<string, string> newPersonNames)
    {
        if (string.IsNullOrEmpty(text) || Cosmos.GetInstance()._persons.Count == 0)
            return text;

        return PersonIdPattern().Replace(text, match =>
        {
            string name;
            if (newPersonNames != null && newPersonNames.TryGetValue(match.Value, out name))
                return name;
            return GetKnownName(match.Value);
        });
    }
}
