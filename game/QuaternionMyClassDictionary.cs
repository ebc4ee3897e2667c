/*
 * Declares a small int-and-string class and a serializable dictionary keyed by quaternions.
 */
using System;
using UnityEngine;

[Serializable]
public class MyClass
{
    public int i;
    public string str;
    
}

[Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<Quaternion, MyClass> { }
