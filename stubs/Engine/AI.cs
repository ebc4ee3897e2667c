// Stand-in for the engine's navigation module (UnityEngine.AI). There is no baked navigation mesh: an agent
// walks straight to its destination at its speed, once per frame of the engine loop, and a sampled point is
// its own hit.
using UnityEngine;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 _destination;
        bool hasPath;
        public float speed = 3.5f;
        public bool updateRotation = true;
        public bool updateUpAxis = true;

        static NavMeshAgent() { EngineLoop.OnFrame += UpdateAll; }

        static void UpdateAll()
        {
            foreach (var a in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (!a.hasPath) continue;
                var t = a.transform;
                t.position = Vector3.MoveTowards(t.position, a._destination, a.speed * Time.deltaTime);
                if (t.position == a._destination) a.hasPath = false;
            }
        }

        // Reads as the agent's own position when it has no path.
        public Vector3 destination
        {
            get { return hasPath ? _destination : transform.position; }
            set { _destination = value; hasPath = true; }
        }

        public void ResetPath() { hasPath = false; }
    }
}
