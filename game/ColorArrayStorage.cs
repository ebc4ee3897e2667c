/*
 * A concrete serializable wrapper holding one Color array for use as a dictionary value.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]> { }
