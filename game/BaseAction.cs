using System.Collections;
using UnityEngine;

/// <summary>
/// One step of an ActionPlayer's list. OnStart, OnEnd and OnStop tell the player which action is
/// under way, so its Stop reaches that action.
/// </summary>
[System.Serializable]
public abstract class BaseAction
{
    public GameObject gameObject;

    internal ActionPlayer player;

    public virtual void Initial(GameObject go)
    {
        gameObject = go;
    }

    public abstract IEnumerator Run();

    public virtual void Stop()
    {
        OnStop();
    }

    protected void OnStart()
    {
        if (player != null)
            player.current = this;
    }

    protected void OnEnd()
    {
        Leave();
    }

    protected void OnStop()
    {
        Leave();
    }

    void Leave()
    {
        if (player != null && player.current == this)
            player.current = null;
    }
}
