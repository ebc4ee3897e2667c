/*
 * Sends an object to a random reachable point. Initial caches its Movement component. Run sets the
 * agent speed, starts a move to a point from RandomNavSphere and waits on the move operation
 * before calling OnEnd. Stop halts the move. Without a Movement, Run does nothing and Stop only
 * calls OnStop.
 */
using UnityEngine;
using System.Collections;
using AK.AI;


class RandomMoveAction:BaseAction
{
    public Vector2 range = new Vector2(50, 150);
    public float speed = 1f;
    public float stopDistance = 0.1f;
    Movement move;


    public override void Initial(GameObject go)
    {
        base.Initial(go);
        move = gameObject.GetComponent<Movement>();
    }

    public override IEnumerator Run()
    {
        if (move != null && gameObject != null)
        {
            OnStart();
            move.agent.speed = speed;
            // The radius is drawn between range.x and range.y each run, so the default gives 50 to
            // 150 units.
            move.moveOp.Move(RandomNavSphere(gameObject.transform.position, Random.Range(range.x, range.y), -1), stopDistance);
            // The coroutine goes on to OnEnd only once the runner is done with the move operation.
            yield return move.moveOp;
            OnEnd();
        }

    }

    public override void Stop()
    {
        if (move != null)
        {
            move.moveOp.StopMove();
        }
        OnStop();
    }
    #region NavMesh
    /// <summary>
    /// 在给定的导航范围内获得随机点
    /// </summary>
    public static Vector3 RandomNavSphere(Vector3 origin, float distance, int mask)
    {
        Vector3 RandomDirection = Random.insideUnitSphere * distance;
        RandomDirection += origin;
        UnityEngine.AI.NavMeshHit NavMeshHit;
        // The point is sampled at z = 0 whatever the origin's z, taking the nearest navmesh point
        // within distance; mask -1 allows every area.
        UnityEngine.AI.NavMesh.SamplePosition(new Vector3(RandomDirection.x,RandomDirection.y,0), out NavMeshHit, distance, mask);
        return NavMeshHit.position;
    }
    #endregion
}
