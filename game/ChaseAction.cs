/*
 * Moves the game object toward its CharController's current target through the Movement component,
 * waiting on the move operation before reporting the end. Initial must run first to find both
 * components. Stop halts the move and reports the stop.
 */
using UnityEngine;
using System.Collections;
using AK.AI;


class ChaseAction:BaseAction
{     
    public float stopDistance = 0.1f;
    Movement move;

    CharController charController;
    public override void Initial(GameObject go)
    {
        base.Initial(go);
        move = gameObject.GetComponent<Movement>();
        charController = gameObject.GetComponent<CharController>();

    }

 

    public override IEnumerator Run()
    {
        // With a component or target missing, the coroutine ends without calling OnStart or OnEnd.
        if (charController != null && move !=null )
        {
            PosProvider posProvider= charController.GetTarget();
            if(posProvider != null)
            {
                OnStart();
                Vector3 posWorld;
                posProvider.GetPos(out posWorld);
                move.moveOp.Move(posWorld, stopDistance);
                yield return move.moveOp;
                OnEnd();
            }
               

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

  

}
