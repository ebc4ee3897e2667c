/*
 * A test action that waits 3 or 4 seconds and then ends, because the int Random.Range excludes 5.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// 隨機狀態：等待。
/// </summary>
internal class RandomWait_Test : BaseAction
{
    public override void Initial(GameObject go)
    {
        base.Initial(go);
    }

    public override IEnumerator Run()
    {
        base.OnStart();
        yield return new WaitForSeconds(Random.Range(3, 5));
        base.OnEnd();
    }
}
