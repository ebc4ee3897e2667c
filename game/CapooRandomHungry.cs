/*
 * A random action that can put a Capoo into the hungry or poo state. A shared counter on
 * MainSystemController limits how many Capoos are in such stay states at once.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// 隨機狀態：飢餓或排便。
/// </summary>
internal class CapooRandomHungry : BaseAction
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

        // The int overload of Random.Range excludes the maximum, so the roll is 0 to 9.
        var rnd = GetRandomInt();
        
        // Without a controller, or once the cap is reached, no state is rolled, but the action
        // still ends normally.
        if(controller != null && MainSystemController.Instance.currStayActionCapooNumber < MainSystemController.Instance.gameParameters.stayActionNumberMax)
        {
            int hungryRangeMax = MainSystemController.Instance.gameParameters.hungryProbability;
            int pooRangeMax= hungryRangeMax + MainSystemController.Instance.gameParameters.pooProbability ;
            // Probabilities count out of ten rolls. With hungry 3 and poo 2, rolls 0-2 give
            // hungry, 3-4 give poo and 5-9 change nothing.
            if(rnd < MainSystemController.Instance.gameParameters.hungryProbability)
            {
                controller.status = CapooStatus.hungry;
                // The shared counter is raised here, and this action never lowers it.
                MainSystemController.Instance.currStayActionCapooNumber +=1;
                yield return null;
            }
            else if(rnd >= hungryRangeMax && pooRangeMax > rnd)
            {
                controller.status = CapooStatus.poo;
                MainSystemController.Instance.currStayActionCapooNumber +=1;
                yield return null;
            }

        }

        base.OnEnd();
        
    }

    private int GetRandomInt(int max = 10)
    {
        return Random.Range(0, max);
    }
}
