// Stand-in for the Unity engine (not the engine itself): physics in its plainest form. Colliders are
// axis-aligned boxes as large as their lossy scale; rigidbodies fall and are pushed out of solid boxes.
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point, normal;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Collider>()).Where(c => c != null).ToArray();

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToArray())
            {
                if (body.useGravity) body.velocity += new Vector3(0, -9.81f * dt, 0);
                body.transform.position = body.transform.Pos + (N.Vector3)body.velocity * dt;
            }
            var now = new HashSet<(Collider, Collider)>();
            Collider[] all = Colliders();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody body = a.GetComponent<Rigidbody>() ?? b.GetComponent<Rigidbody>();
                    if (body == null || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    N.Vector3 overlap = (N.Vector3.Abs(a.transform.Scale) + N.Vector3.Abs(b.transform.Scale)) / 2 - N.Vector3.Abs(a.transform.Pos - b.transform.Pos);
                    if (overlap.X <= 0 || overlap.Y <= 0 || overlap.Z <= 0) continue;
                    now.Add((a, b));
                    bool was = contacts.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (!was)
                        {
                            Engine.Send(a.gameObject, "OnTriggerEnter", b);
                            Engine.Send(b.gameObject, "OnTriggerEnter", a);
                        }
                        continue;
                    }
                    N.Vector3 axis = overlap.X < overlap.Y && overlap.X < overlap.Z ? N.Vector3.UnitX : overlap.Y < overlap.Z ? N.Vector3.UnitY : N.Vector3.UnitZ;
                    Transform moved = body.transform, other = moved == a.transform ? b.transform : a.transform;
                    float side = N.Vector3.Dot(moved.Pos - other.Pos, axis) < 0 ? -1 : 1;
                    moved.position = moved.Pos + axis * side * N.Vector3.Dot(overlap, axis);
                    body.velocity = (N.Vector3)body.velocity * (N.Vector3.One - axis);
                    Touch(a, b, was ? "OnCollisionStay" : "OnCollisionEnter");
                }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && !a.isTrigger && !b.isTrigger) Touch(a, b, "OnCollisionExit");
            contacts = now;
        }

        static void Touch(Collider a, Collider b, string message)
        {
            Engine.Send(a.gameObject, message, new Collision { gameObject = b.gameObject });
            Engine.Send(b.gameObject, message, new Collision { gameObject = a.gameObject });
        }

        // A hit for each active collider that the ray enters from outside within maxDistance.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            N.Vector3 o = origin, d = N.Vector3.Normalize(direction);
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders())
            {
                N.Vector3 half = N.Vector3.Abs(c.transform.Scale) / 2, t1 = (c.transform.Pos - half - o) / d, t2 = (c.transform.Pos + half - o) / d;
                N.Vector3 near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
                float enter = System.MathF.Max(near.X, System.MathF.Max(near.Y, near.Z)), exit = System.MathF.Min(far.X, System.MathF.Min(far.Y, far.Z));
                if (enter <= 0 || enter > exit || enter > maxDistance) continue;
                var normal = new N.Vector3(enter == near.X ? -System.MathF.Sign(d.X) : 0, enter == near.Y ? -System.MathF.Sign(d.Y) : 0, enter == near.Z ? -System.MathF.Sign(d.Z) : 0);
                hits.Add(new RaycastHit { distance = enter, point = o + d * enter, normal = normal });
            }
            return hits.ToArray();
        }
    }
}
