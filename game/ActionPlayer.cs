using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its actions one after the other, over and over, as a coroutine. Starts itself when the
/// engine calls Start (a disabled player is not started by the engine).
/// </summary>
public class ActionPlayer : MonoBehaviour
{
    public List<BaseAction> actions = new List<BaseAction>();

    public bool isRunning { get; private set; }

    internal BaseAction current;
    Coroutine runRoutine;
    Coroutine actionRoutine;

    public void Start()
    {
        StartCoroutineRun();
    }

    public void StartCoroutineRun()
    {
        if (isRunning)
            return;
        isRunning = true;
        runRoutine = StartCoroutine(Run());
    }

    public void Restart()
    {
        End();
        StartCoroutineRun();
    }

    /// <summary>
    /// Stops the action under way through its Stop, then ends the run.
    /// </summary>
    public void Stop()
    {
        if (current != null)
            current.Stop();
        End();
    }

    public void End()
    {
        if (runRoutine != null)
            StopCoroutine(runRoutine);
        if (actionRoutine != null)
            StopCoroutine(actionRoutine);
        runRoutine = actionRoutine = null;
        current = null;
        isRunning = false;
    }

    IEnumerator Run()
    {
        foreach (BaseAction action in actions)
        {
            action.player = this;
            action.Initial(gameObject);
        }
        while (true)
        {
            foreach (BaseAction action in actions)
            {
                actionRoutine = StartCoroutine(action.Run());
                yield return actionRoutine;
            }
            // One frame per round, so a list whose actions all skip does not hold the frame.
            yield return null;
        }
    }
}
