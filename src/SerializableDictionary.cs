using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that the engine can serialize, kept as two lists of keys and values.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    List<TKey> _keys = new List<TKey>();

    [SerializeField]
    List<TValue> _values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        throw new NotImplementedException();
    }

    public void OnAfterDeserialize()
    {
        throw new NotImplementedException();
    }
}
