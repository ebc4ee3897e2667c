/*
 * A test action that moves the Capoo by a random offset within a fixed range at speed 5, after
 * turning its view toward the target. It sets no status, and its update callback does nothing.
 * Initial must run first so that the move component and the controller are cached.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 測試用：隨機移動。
/// </summary>
internal class RandomMove_Test : BaseAction
{
    private CapooMove move;
    private CapooController controller;
    private GameObject go;
    public override void Initial(GameObject go)
    {
        base.Initial(go);
        move = go.GetComponent<CapooMove>();
        this.go = go;
        controller = go.GetComponent<CapooController>();

        // Assignment replaces any update callback that another action registered on the same
        // CapooMove.
        move.OnUpdate = onMoveUpdate;
    }

    public override IEnumerator Run()
    {
        if (move != null && gameObject != null)
        {
            base.OnStart();
            var rnd = GetRandomInt();

            // The int Random.Range excludes the maximum, so each axis offset is -500 to 499.
            Vector3 offset = new Vector3(Random.Range(-500, 500), Random.Range(-500, 500), 0);
            
            CapooMove.MoveInfo moveInfo = new CapooMove.MoveInfo();
 
            moveInfo.target = go.transform;
            moveInfo.to = go.transform.position + offset;
            if(controller != null)
                controller.capooView.UpdateToward(go.transform.position, moveInfo.to); //更新朝向
            moveInfo.speed = 5;
            // OnEnd runs only after the move coroutine completes.
            yield return move.MoveTo(moveInfo);
            
            base.OnEnd();
        }

    }

    private void onMoveUpdate(CapooMove.MoveInfo info)
    {
    }

    public static Vector3 RandomNavSphere(Vector3 origin, float distance, int mask)
    {
        NavMeshHit hit;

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
        // Both bounds are inclusive, so IsBetween(3, 0, 3) is true.
        return System.Collections.Comparer.Default.Compare(target, min) >= 0
            && System.Collections.Comparer.Default.Compare(target, max) <= 0;
    }
}
