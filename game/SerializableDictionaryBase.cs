using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Serializable Dictionary base class
/// <para>If you use this in Resources folder, Remember to set player setting</para>
/// <para>C# compiler options</para>
/// <para>Allow 'unsafe' code</para>
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
/// <typeparam name="TValueStorage"></typeparam>
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver 
{
    /// <summary>
    /// Parallel arrays that hold the entries only around serialization. Index i of m_keys pairs
    /// with index i of m_values.
    /// </summary>
    [SerializeField] TKey[] m_keys;
    [SerializeField] TValueStorage[] m_values;

    public SerializableDictionaryBase()
    {
    }
    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict.Count)
    {
        foreach (var kvp in dict)
        {
            this[kvp.Key] = kvp.Value;
        }
    }

    /// <summary>
    /// Needed for the ISerializable deserialization path of Dictionary.
    /// </summary>
    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        this.Clear();

        foreach (var kvp in dict)
        {
            this[kvp.Key] = kvp.Value;
        }
    }

    public void OnAfterDeserialize()
    {
        // Rebuilds only when both arrays exist with equal lengths; otherwise the current contents
        // are kept. Duplicate keys overwrite, so the last one wins.
        if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
        {
            this.Clear();
            var n = m_keys.Length;

            for (int i = 0; i < n; ++i)
            {
                this[m_keys[i]] = GetValue(m_values, i);
            }


            // The arrays are dropped after rebuilding, and OnBeforeSerialize recreates them from
            // the dictionary.
            m_keys = null;
            m_values = null;
        }
    }

    public void OnBeforeSerialize()
    {
        // Both arrays are sized to Count and filled in enumeration order, so the pairs line up by
        // index.
        int n = base.Count;
        m_keys = new TKey[n];
        m_values = new TValueStorage[n];

        int i = 0;
        foreach (var kvp in this)
        {
            m_keys[i] = kvp.Key;
            SetValue(m_values, i, kvp.Value);
            ++i;
        }
    }
    /// <summary>
    /// Set TValue value in Storage, for serialization.
    /// </summary>
    /// <param name="storage"></param>
    /// <param name="i"></param>
    /// <param name="value"></param>
    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
    /// <summary>
    /// Get TValue value
    /// </summary>
    /// <param name="storage"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    protected abstract TValue GetValue(TValueStorage[] storage, int i);
}
