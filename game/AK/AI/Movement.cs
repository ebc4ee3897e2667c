using UnityEngine;
using UnityEngine.AI;

namespace AK.AI
{
    /// <summary>
    /// Moves the character with its NavMeshAgent; moveOp is the move under way, and a coroutine
    /// that yields it waits until the move ends.
    /// </summary>
    public class Movement : MonoBehaviour
    {
        public NavMeshAgent agent;

        public MoveOperation moveOp { get; private set; }

        void Awake()
        {
            moveOp = new MoveOperation(this);
        }

        void Update()
        {
            if (moveOp.isMoving && Vector3.Distance(transform.position, moveOp.point) <= moveOp.stopDistance)
                moveOp.StopMove();
        }

        public class MoveOperation : CustomYieldInstruction
        {
            readonly Movement movement;
            internal Vector3 point;
            internal float stopDistance;

            public MoveOperation(Movement movement)
            {
                this.movement = movement;
            }

            /// <summary>
            /// True from Move until the character is within stopDistance or StopMove is called.
            /// </summary>
            public bool isMoving { get; private set; }

            public override bool keepWaiting
            {
                get { return isMoving; }
            }

            public void Move(Vector3 point, float stopDistance)
            {
                this.point = point;
                this.stopDistance = stopDistance;
                movement.agent.destination = point;
                isMoving = true;
            }

            public void StopMove()
            {
                isMoving = false;
                movement.agent.ResetPath();
            }
        }
    }
}
