using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A person of the game world with the profile data known about it, per category.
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
            throw new NotImplementedException();
        }
    }

    public Person(string id, string realName, string displayName, string fileNumber, string portrait, string dateOfBirth,
        string residence, string occupation, string relationship, bool isTarget)
    {
        throw new NotImplementedException();
    }

    public string Id { get { throw new NotImplementedException(); } }
    public string RealName { get { throw new NotImplementedException(); } }
    public string DisplayName { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public string FileNumber { get { throw new NotImplementedException(); } }
    public bool IsTarget { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool IsUnlocked { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool WasViewedInProfiler { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public Sprite DefaultPortraitPath { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public Sprite DefaultPortraitRelationshipBookmark { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
    public bool[] CategoryIsDirty { get { throw new NotImplementedException(); } }

    public List<DataEntry> GetData(BaseData category)
    {
        throw new NotImplementedException();
    }

    public void AddData(BaseData category, DataEntry entry)
    {
        throw new NotImplementedException();
    }

    public void AddData(BaseData category, string text)
    {
        throw new NotImplementedException();
    }

    public void RemoveData(BaseData category, long updateStateId)
    {
        throw new NotImplementedException();
    }

    public void MergePersons(Person origin)
    {
        throw new NotImplementedException();
    }

    public string GetNameData()
    {
        throw new NotImplementedException();
    }

    public string GetKnownName()
    {
        throw new NotImplementedException();
    }
}
