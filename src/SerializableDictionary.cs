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
        _keys = new List<TKey>(Keys);
        _values = new List<TValue>(Values);
    }

    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < Math.Min(_keys.Count, _values.Count); i++)
            this[_keys[i]] = _values[i];
    }
}
