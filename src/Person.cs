using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A person of the game world with the profile data known about it, per category. The newest entry
/// of a category comes first. Adding or removing data marks its category dirty until the profiler
/// has shown it.
/// </summary>
[Serializable]
public class Person
{
    public enum BaseData
    {
        Empty,
        Name,
        Portrait,
        DateOfBirth,
        Residence,
        Occupation,
        Relationship,
        Appearance,
        Background,
        PersonalityAttitude,
        Activities,
        Aliases,
        Communication,
        Contacts
    }

    [Serializable]
    public class DataEntry
    {
        public string Text;
        public long updateStateId;
        public bool WasSeen;

        public DataEntry(string text, long updateStateId)
        {
            Text = text;
            this.updateStateId = updateStateId;
        }
    }

    [SerializeField]
    string _id;
    [SerializeField]
    string _realName;
    [SerializeField]
    string _displayName;
    [SerializeField]
    string _fileNumber;
    [SerializeField]
    bool _isTarget;

    List<DataEntry>[] _data;
    bool[] _categoryIsDirty;

    public Person(string id, string realName, string displayName, string fileNumber, string portrait, string dateOfBirth,
        string residence, string occupation, string relationship, bool isTarget)
    {
        _id = id;
        _realName = realName;
        _displayName = displayName;
        _fileNumber = fileNumber;
        _isTarget = isTarget;

        int count = Enum.GetNames(typeof(BaseData)).Length;
        _data = new List<DataEntry>[count];
        for (int i = 0; i < count; i++)
            _data[i] = new List<DataEntry>();
        _categoryIsDirty = new bool[count];

        AddInitialData(BaseData.Portrait, portrait);
        AddInitialData(BaseData.DateOfBirth, dateOfBirth);
        AddInitialData(BaseData.Residence, residence);
        AddInitialData(BaseData.Occupation, occupation);
        AddInitialData(BaseData.Relationship, relationship);
    }

    public string Id { get { return _id; } }
    public string RealName { get { return _realName; } }
    public string DisplayName { get { return _displayName; } set { _displayName = value; } }
    public string FileNumber { get { return _fileNumber; } }
    public bool IsTarget { get { return _isTarget; } set { _isTarget = value; } }
    public bool IsUnlocked { get; set; }
    public bool WasViewedInProfiler { get; set; }
    public Sprite DefaultPortraitPath { get; set; }
    public Sprite DefaultPortraitRelationshipBookmark { get; set; }
    public bool[] CategoryIsDirty { get { return _categoryIsDirty; } }

    void AddInitialData(BaseData category, string text)
    {
        if (!string.IsNullOrEmpty(text))
            AddData(category, text);
    }

    public List<DataEntry> GetData(BaseData category)
    {
        return _data[(int)category];
    }

    public void AddData(BaseData category, DataEntry entry)
    {
        _data[(int)category].Insert(0, entry);
        _categoryIsDirty[(int)category] = true;
    }

    public void AddData(BaseData category, string text)
    {
        AddData(category, new DataEntry(text, 0L));
    }

    public void RemoveData(BaseData category, long updateStateId)
    {
        if (_data[(int)category].RemoveAll(e => e.updateStateId == updateStateId) > 0)
            _categoryIsDirty[(int)category] = true;
    }

    /// <summary>
    /// Takes over the data entries of the origin person that this person lacks.
    /// </summary>
    public void MergePersons(Person origin)
    {
        for (int i = 0; i < _data.Length; i++)
        {
            foreach (DataEntry entry in origin._data[i])
            {
                if (_data[i].Exists(e => e.Text == entry.Text))
                    continue;
                _data[i].Add(entry);
                _categoryIsDirty[i] = true;
            }
        }
    }

    /// <summary>
    /// The newest name found for this person, or an empty string.
    /// </summary>
    public string GetNameData()
    {
        List<DataEntry> names = GetData(BaseData.Name);
        return names.Count > 0 ? names[0].Text : string.Empty;
    }

    /// <summary>
    /// The name the player knows: the newest name found, else the display name.
    /// </summary>
    public string GetKnownName()
    {
        string name = GetNameData();
        return string.IsNullOrEmpty(name) ? _displayName : name;
    }
}
