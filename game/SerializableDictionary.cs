using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Serializable Dictionary<para></para>
/// <para>If you use this in Resources folder, Remember to set player setting</para>
/// <para>api compatibility level = 4.x</para>
/// <para>C# compiler options</para>
/// <para>Allow 'unsafe' code</para>
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
    public SerializableDictionary()
    {

    }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict)
    {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Here storage is the value array itself, so values are stored directly with no wrapper.
    /// </summary>
    protected override TValue GetValue(TValue[] storage, int i)
    {
        return storage[i];
    }

    protected override void SetValue(TValue[] storage, int i, TValue value)
    {
        storage[i] = value;
    }
}
    
/// <summary>
/// If you use this in Resources folder, Remember to set player setting
/// <para>api compatibility level = 4.x</para>
/// <para>C# compiler options</para>
/// <para>Allow 'unsafe' code</para>
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
/// <typeparam name="TValueStorage"></typeparam>
public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage>
    where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
    public SerializableDictionary()
    {

    }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict)
    {
    }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    protected override TValue GetValue(TValueStorage[] storage, int i)
    {
        // Reads the value back through its wrapper, so each slot must hold a wrapper set by
        // SetValue.
        return storage[i].data;
    }

    protected override void SetValue(TValueStorage[] storage, int i, TValue value)
    {
        // A new wrapper is made for each entry on every serialize, so no wrapper is shared between
        // entries. This is why TValueStorage needs a parameterless constructor.
        storage[i] = new TValueStorage();
        storage[i].data = value;
    }
}
