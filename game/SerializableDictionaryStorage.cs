using System;

public static class SerializableDictionary
{
    /// <summary>Wraps a value the engine cannot serialize directly (e.g. an array of arrays).</summary>
    [Serializable]
    public class Storage<T>
    {
        public T data;
    }
}
