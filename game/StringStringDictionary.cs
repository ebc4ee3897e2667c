/*
 * A serializable string-to-string dictionary whose values are written directly into the stored
 * value array.
 */
using System;

[Serializable]
public class StringStringDictionary : SerializableDictionary<string, string> {
}
