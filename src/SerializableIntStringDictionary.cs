/*
 * Fixes SerializableDictionary to int keys and string values, giving Unity a non-generic type to
 * serialize.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class SerializableIntStringDictionary : SerializableDictionary<int, string> {
    public SerializableIntStringDictionary()
    {
        
    }

    public SerializableIntStringDictionary( SerializationInfo info, StreamingContext context ) : base(info, context)
    {
        
    }
    
}
