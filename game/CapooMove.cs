using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 点到点移动,目的是通过协程封闭运动的开始、结束的事件监测点
/// </summary>
public class CapooMove : MonoBehaviour
{
    public struct MoveInfo
    {
        public Vector3 to;
        public float speed;
        public Transform target;
    }

    public UnityAction DistanceUpdate;
    public UnityAction EndRecord;//结束记录
    public float dis2dest = 30f;
    public int AutoBreakFrame = 30;
    public Action<MoveInfo> OnComplete;
    public Action<MoveInfo> OnUpdate;
    public Action<MoveInfo> OnBreak;
    Vector3 curPos;
    public IEnumerator MoveTo(MoveInfo info)
    {
        float frameTotal = 0;
        // Compared against sqrMagnitude, so no square root is needed.
        float dis2destSqr = dis2dest * dis2dest;
        Vector3 _dir;
        // The small addend keeps a zero speed from dividing by zero.
        float _movetime = (info.to - info.target.position).magnitude / (info.speed + 0.0001f);   //计算所需要的移动时间
        while ((info.to - info.target.position).sqrMagnitude > dis2destSqr)
        {
            yield return null;
            frameTotal += 1;
            _dir = info.to - info.target.position;
            info.target.position += (_dir).normalized * info.speed;
            OnUpdate?.Invoke(info);
            DistanceUpdate?.Invoke();
            // _movetime is the move's whole time from its start distance: 100 units at speed 10
            // give 10, so with AutoBreakFrame 30 the loop stops once frameTotal passes 40.
            if (frameTotal > _movetime + AutoBreakFrame)
            {
                OnBreak?.Invoke(info);
                break;
            }
        }
        // This also runs after the frame-limit break, after OnBreak.
        OnComplete?.Invoke(info);
        EndRecord?.Invoke();
    }

}
