/*
 * A random action that picks idle, walk, run or wild through a weighted roll on the shared game
 * parameters. It then moves the Capoo by a random offset scaled by that state's radius and speed.
 * Initial caches the components and registers callbacks on CapooMove, so every movement update
 * syncs the window to the transform and a break returns the Capoo to idle. Initial must run before
 * Run, which sets the status, turns the view, waits on MoveTo, and after a wild move switches to
 * swoop and waits for the jump.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 隨機狀態：移動。
/// </summary>
internal class CapooRandomMove : BaseAction
{

    /// <summary>
    /// 移動的基礎速度。
    /// </summary>
    public float Speed = 1;

    private CapooMove move;
    private CapooController controller;
    private GameObject go;
    public override void Initial(GameObject go)
    {
        base.Initial(go);
        move = go.GetComponent<CapooMove>();
        this.go = go;
        controller = go.GetComponent<CapooController>();

        // Plain assignment replaces any callbacks set earlier on the same CapooMove instead of
        // adding to them.
        move.OnUpdate = onMoveUpdate;
        move.OnBreak = onMoveBreak;
    }

    public override IEnumerator Run()
    {
        // Without a CapooMove the action does nothing and calls neither OnStart nor OnEnd.
        if (move != null && gameObject != null)
        {
            base.OnStart();
            // The weights are read on every run, so parameter changes apply to the next roll.
            int idle = MainSystemController.Instance.gameParameters.idleProbability;
            int walk = MainSystemController.Instance.gameParameters.walkProbability;
            int run = MainSystemController.Instance.gameParameters.runProbability;
            int wild = MainSystemController.Instance.gameParameters.wildProbability;
            // Roll runs from 0 to one below the weight total. With weights 2, 3, 3, 2, rolls 0-1
            // idle, 2-4 walk, 5-7 run, 8-9 wild.
            int totalRandom = GetRandomInt(idle+walk+run+wild);
            Vector3 offset = new Vector3();
            CapooMove.MoveInfo moveInfo = new CapooMove.MoveInfo();
            // An idle roll leaves a zero offset and a default speed, yet MoveTo is still called.
            // The later branches test wild, then run, then walk, so each one needs only its lower
            // bound.
            if(totalRandom < idle)
            {
                
            }else if(totalRandom >= idle+walk+run && wild >= 0)
            {
                if(controller != null)
                    controller.status = CapooStatus.wild;
                moveInfo.speed = Speed * MainSystemController.Instance.gameParameters.wildSpeed;
                int wildRangeMax = MainSystemController.Instance.gameParameters.wildRadius;
                // The int Random.Range excludes its maximum, so with radius 300 each axis offset
                // is -300 to 299. Z stays 0, keeping the move in the screen plane.
                offset = new Vector3(Random.Range(-wildRangeMax, wildRangeMax), Random.Range(-wildRangeMax, wildRangeMax), 0);
                controller.StartRecordDistance(controller.movedistance);
            }
            else if(totalRandom >= idle+walk && run >= 0)
            {
                if(controller != null)
                    controller.status = CapooStatus.run;
                moveInfo.speed = Speed * MainSystemController.Instance.gameParameters.runSpeed;
                int runRangeMax = MainSystemController.Instance.gameParameters.runRadius;
                offset = new Vector3(Random.Range(-runRangeMax, runRangeMax), Random.Range(-runRangeMax, runRangeMax), 0);
                controller.StartRecordDistance(controller.movedistance);
            }
            else if(totalRandom >= idle && walk >= 0)
            {
                if(controller != null)
                    controller.status = CapooStatus.walk;
                moveInfo.speed = Speed * MainSystemController.Instance.gameParameters.walkSpeed;
                int walkRangeMax = MainSystemController.Instance.gameParameters.walkRadius;
                offset = new Vector3(Random.Range(-walkRangeMax, walkRangeMax), Random.Range(-walkRangeMax, walkRangeMax), 0);
                controller.StartRecordDistance(controller.movedistance);
            }

            moveInfo.target = go.transform;
            // The target is fixed once from the position at roll time.
            moveInfo.to = go.transform.position + offset;
            if(controller != null)
                controller.capooView.UpdateToward(go.transform.position, moveInfo.to); //更新朝向
            // Waits until the move coroutine completes, and onMoveUpdate fires during it.
            yield return move.MoveTo(moveInfo);

            // If onMoveBreak reset the status to idle during the move, the swoop jump is skipped.
            if(controller.status == CapooStatus.wild){
                controller.status =CapooStatus.swoop;
                yield return controller.StartJump();
            }
            

            base.OnEnd();

        }

    }

    /// <summary>
    /// 移動時更新視窗位置。
    /// </summary>
    /// <param name="info"></param>
    private void onMoveUpdate(CapooMove.MoveInfo info)
    {
        // Called by CapooMove on each movement update so the window follows the transform.
        if(controller != null)
        controller.UpdateTransformToForm();
    }

    private void onMoveBreak(CapooMove.MoveInfo info)
    {
        if (controller != null)
            controller.status = CapooStatus.idle;
    }

    public static Vector3 RandomNavSphere(Vector3 origin, float distance, int mask)
    {
        NavMeshHit hit;

        // A random point inside a sphere of the given radius around origin is snapped to the
        // nearest NavMesh point within that distance that matches the mask.
        Vector3 randomDirection = Random.insideUnitSphere * distance + origin; 

        NavMesh.SamplePosition(randomDirection, out hit, distance, mask);

        return hit.position;

    }

    private int GetRandomInt(int max = 10)
    {
        return Random.Range(0, max);
    }

    private bool IsBetween(int target, int min, int max)
    {
        // Both bounds are inclusive, so IsBetween(5, 5, 8) and IsBetween(8, 5, 8) are true.
        return System.Collections.Comparer.Default.Compare(target, min) >= 0
            && System.Collections.Comparer.Default.Compare(target, max) <= 0;
    }
}
