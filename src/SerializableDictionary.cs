using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mirrored into parallel lists around Unity serialization; keys and values must both be
/// serializable types.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {
    // unity doesn't serialize dictionaries by default, so use 2 lists to do it manually
    [SerializeField]
    private List<TKey> keys = new List<TKey>();
    [SerializeField]
    private List<TValue> values = new List<TValue>();
    
    public SerializableDictionary()
    {
        
    }
    
    /// <summary>
    /// Needed for .NET binary serialization of the Dictionary base.
    /// </summary>
    public SerializableDictionary( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base(info, context)
    {
        
    }
    
    // these 2 methods are part of the ISerializationCallbackReceiver interface
    public void OnBeforeSerialize()
    {
        // split the dict into 2 lists.
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this) 
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }
    public void OnAfterDeserialize()
    {
        // re-assemble the dict using the 2 lists
        
        this.Clear();
        
        // A count mismatch means one list failed to serialize; throwing avoids silently misaligned
        // pairs.
        if(keys.Count != values.Count)
        {
            throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
        }
        
        for(int i = 0; i < keys.Count; i++) 
        {
            // Add throws on a duplicate key in the saved list.
            this.Add(keys[i], values[i]);
        }
    }
}
