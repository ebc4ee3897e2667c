/*
 * Maps strings to color arrays, wrapping each array in ColorArrayStorage when serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage> { }
