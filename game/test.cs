/*
 * Inspector buttons start and stop a half-second counter coroutine logging 0 to 99, together with
 * the ActionPlayer.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class test : MonoBehaviour
{
    IEnumerator countRoutine;
    public ActionPlayer actionPlayer;

    void Awake()
    {
        // One enumerator is created once and reused, so pressing start after Stop resumes the
        // count instead of restarting at 0.
        countRoutine = count();
    }

    IEnumerator count()
    {
        int i = 0;
        while (i < 100)
        {
            yield return new WaitForSeconds(0.5f);
            Debug.Log(i++);
        }
    }

    [Button]
    public void Stop()
    {
        StopCoroutine(countRoutine);
        actionPlayer.End();
    }
    [Button]
    public void start()
    {
        StartCoroutine(countRoutine);
        actionPlayer.StartCoroutineRun();
    }

}
