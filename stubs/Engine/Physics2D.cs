// Stand-in for the engine's 2D physics (Rigidbody2D, Collider2D, CapsuleCollider2D, Collision2D, Physics2D).
// In fixed steps of Time.fixedDeltaTime, catching up with the frame loop: dynamic bodies fall with gravity
// times their gravity scale, take the forces added since the last step divided by their mass, and move by
// their velocity. Contacts are not resolved: two overlapping non-trigger colliders, at least one on a
// dynamic body, send OnCollisionEnter2D to both objects when they start to overlap and OnCollisionExit2D
// when they stop (or one of them goes).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        Vector2 force;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public float mass = 1f;
        public Vector2 velocity;

        static Rigidbody2D() { Physics2D.Hook(); }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            var p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
        }
    }

    // 3D physics: a body is only declared by the code, never used.
    public sealed class Rigidbody : Component { }

    public class Collision2D
    {
        internal Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        static Collider2D() { Physics2D.Hook(); }

        internal Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        // The shape in world space as a segment swept by a radius.
        internal abstract void Shape(out Vector2 a, out Vector2 b, out float radius);
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        // Upright when taller than wide, lying otherwise; scaled by the transform, not rotated.
        internal override void Shape(out Vector2 a, out Vector2 b, out float radius)
        {
            var s = transform.lossyScale;
            float w = Mathf.Abs(size.x * s.x), h = Mathf.Abs(size.y * s.y);
            radius = Mathf.Min(w, h) / 2f;
            float half = Mathf.Max(w, h) / 2f - radius;
            Vector2 c = transform.position, axis = h >= w ? Vector2.up : Vector2.right;
            a = c - axis * half;
            b = c + axis * half;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static float pending;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D() { EngineLoop.OnFrame += Update; }
        internal static void Hook() { }

        static void Update()
        {
            float step = Time.fixedDeltaTime;
            pending = Mathf.Min(pending + Time.deltaTime, 1f / 3f);
            while (pending >= step - 1e-6f)
            {
                pending -= step;
                foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(step);
                Contacts();
            }
        }

        static void Contacts()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => !c.isTrigger).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                    if (Collide(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList()) Send("OnCollisionEnter2D", pair);
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Send("OnCollisionExit2D", pair);
            contacts = now;
        }

        static bool Collide(Collider2D x, Collider2D y)
        {
            Rigidbody2D bx = x.attachedRigidbody, by = y.attachedRigidbody;
            if (bx != null && bx == by) return false;
            if (!(bx != null && bx.bodyType == RigidbodyType2D.Dynamic) && !(by != null && by.bodyType == RigidbodyType2D.Dynamic)) return false;
            x.Shape(out var a1, out var b1, out var r1);
            y.Shape(out var a2, out var b2, out var r2);
            return SegmentDistance(a1, b1, a2, b2) < r1 + r2;
        }

        static void Send(string message, (Collider2D, Collider2D) pair)
        {
            GameObject gx = pair.Item1.gameObject, gy = pair.Item2.gameObject;
            if (gx != null && gx.activeInHierarchy) gx.SendMessage(message, new Collision2D(gy));
            if (gy != null && gy.activeInHierarchy) gy.SendMessage(message, new Collision2D(gx));
        }

        static float SegmentDistance(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2)
        {
            if (Cross(q1 - p1, p2 - p1) * Cross(q1 - p1, q2 - p1) < 0 && Cross(q2 - p2, p1 - p2) * Cross(q2 - p2, q1 - p2) < 0) return 0f;
            return Mathf.Min(Mathf.Min(PointDistance(p1, p2, q2), PointDistance(q1, p2, q2)), Mathf.Min(PointDistance(p2, p1, q1), PointDistance(q2, p1, q1)));
        }

        static float Cross(Vector2 u, Vector2 v) { return u.x * v.y - u.y * v.x; }

        static float PointDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len = Vector2.Dot(ab, ab);
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return Vector2.Distance(p, a + ab * t);
        }
    }
}
