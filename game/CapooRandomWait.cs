/*
 * A random action that sets the Capoo to idle and waits a random time between the shared idle
 * minimum and maximum before ending.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// 隨機狀態：等待。
/// </summary>
internal class CapooRandomWait : BaseAction
{
    private CapooController controller;

    public override void Initial(GameObject go)
    {
        base.Initial(go);
   
        controller = go.GetComponent<CapooController>();
    }

    public override IEnumerator Run()
    {
        base.OnStart();
        // The status is assigned only when it differs.
        if(controller != null && controller.status != CapooStatus.idle) 
            controller.status = CapooStatus.idle;
        yield return new WaitForSeconds(Random.Range(MainSystemController.Instance.gameParameters.idleTimeMin, MainSystemController.Instance.gameParameters.idleTimeMax));
        base.OnEnd();
    }


}
