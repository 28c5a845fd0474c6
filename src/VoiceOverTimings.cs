using System;
using UnityEngine;

public class VoiceOverTimings
{
    /// <summary>
    /// The VoiceOverTimings asset is loaded through Resources by name only, so it must be in a
    /// Resources folder.
    /// </summary>
    private static readonly string OBJECT_PATH = "Resources_Ignorance\\Resources\\";
    private static readonly string OBJECT_NAME = "VoiceOverTimings";

    private static VoiceOverTimingsCollectionObject _obj;

    /// <summary>
    /// Loads the timings asset on first access; if the asset is missing, every access tries again.
    /// </summary>
    private static VoiceOverTimingsCollectionObject Obj
    {
        get
        {
            if (_obj == null)
            {
                LoadChangesObject();
            }

            return _obj;
        }
    }

    /// <summary>
    /// Returns the timing of the spoken word in the specifiedm,
    /// the message id in hex (eg. 0x0d432013) is used as key.
    /// The index of the word in the given sentense is given by word.
    /// The flag refers if the spoken word has a defined timing yet.
    /// </summary>
    /// <param name="messageId">The unique id of the spoken sentence.</param>
    /// <param name="word">The index of the word in the sentense the returned timing corresponds to.</param>
    /// <param name="hasTiming">True if the spoken word is inscripted in the database and was not ommited.</param>
    public static float GetTiming(long messageId, int word, out bool hasTiming)
    {
        // Without a timings asset every word counts as untimed and 0 is returned.
        if (Obj == null)
        {
            hasTiming = false;
            return 0.0f;
        }
        FloatArray floats;
        // Negative word indices are not checked here and throw from the array access.
        if (Obj._timings.TryGetValue(messageId, out floats)
            && word < floats._values.Length)
        {
            hasTiming = true;
            return floats._values[word];
        }
        else
        {
            hasTiming = false;
            Debug.LogError("GetTiming: No timing for the " + word + "th word found in the call '" + messageId + "'.");
            return 0.0f;
        }
    }

    private static void LoadChangesObject()
    {
        if (_obj == null)
        {
            _obj = Resources.Load<VoiceOverTimingsCollectionObject>(OBJECT_NAME);
        }
    }
}


/// <summary>
/// Wraps a float array so it can be serialized as a dictionary value.
/// </summary>
[Serializable]
public class FloatArray
{
    [SerializeField]
    public float[] _values;
    /// <summary>
    /// Keeps the given array itself, not a copy.
    /// </summary>
    public FloatArray(float[] values)
    {
        _values = values;
    }
}

[Serializable]
public class DictionaryLongFloatArray : SerializableDictionary<long, FloatArray>
{}

[Serializable]
public class VoiceOverTimingsCollectionObject : ScriptableObject
{
    [SerializeField]
    public DictionaryLongFloatArray _timings;
}
