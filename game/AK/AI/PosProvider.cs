using UnityEngine;

namespace AK.AI
{
    /// <summary>
    /// A target that AI actions read a position from.
    /// </summary>
    public class PosProvider : MonoBehaviour
    {
        public void GetPos(out Vector3 pos)
        {
            pos = transform.position;
        }
    }
}
