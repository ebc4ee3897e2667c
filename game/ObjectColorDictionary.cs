/*
 * A non-generic subclass, so Unity can serialize a dictionary from Unity objects to colors.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectColorDictionary : SerializableDictionary<UnityEngine.Object, Color> { }
