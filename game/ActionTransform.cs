/*
 * Holds one position, rotation and scale, either given directly or copied from a Transform's world
 * position, world rotation and local scale.
 */
using UnityEngine;

public class ActionTransform
{
    public Vector3 position;

    public Quaternion rotation;

    public Vector3 scale;

    public ActionTransform(Vector3 pos, Quaternion rot, Vector3 s)
    {
        position = pos;
        rotation = rot;
        scale = s;
    }

    public ActionTransform(Transform trans)
    {
        position = trans.position;
        rotation = trans.rotation;
        scale = trans.localScale;
    }
}
