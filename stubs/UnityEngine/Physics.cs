// Stand-in for the Unity engine, not the engine: physics with axis-aligned boxes as large as the lossy scale.
using System;
using System.Collections.Generic;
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
        internal static HashSet<(Collider, Collider)> contacts = new();

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var body in Engine.Active<Rigidbody>())
            {
                if (body.useGravity) body.velocity += new Vector3(0, -9.81f * dt, 0);
                body.transform.position = body.transform.Pos + (N.Vector3)body.velocity * dt;
            }
            var before = contacts;
            contacts = new();
            Collider[] all = Engine.Active<Collider>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Only one body is pushed apart, a's if it has one, while Unity moves both
                    // dynamic bodies.
                    Rigidbody body = a.GetComponent<Rigidbody>() ?? b.GetComponent<Rigidbody>();
                    if (body == null || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    N.Vector3 overlap = (N.Vector3.Abs(a.transform.Scale) + N.Vector3.Abs(b.transform.Scale)) / 2 - N.Vector3.Abs(a.transform.Pos - b.transform.Pos);
                    if (overlap.X <= 0 || overlap.Y <= 0 || overlap.Z <= 0) continue;
                    contacts.Add((a, b));
                    bool was = before.Contains((a, b));
                    // Triggers get only OnTriggerEnter here, with no OnTriggerStay or
                    // OnTriggerExit as Unity sends.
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
            foreach (var (a, b) in before)
                if (!contacts.Contains((a, b)) && !a.isTrigger && !b.isTrigger) Touch(a, b, "OnCollisionExit");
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
            foreach (var c in Engine.Active<Collider>())
            {
                N.Vector3 half = N.Vector3.Abs(c.transform.Scale) / 2, t1 = (c.transform.Pos - half - o) / d, t2 = (c.transform.Pos + half - o) / d;
                N.Vector3 near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
                float enter = MathF.Max(near.X, MathF.Max(near.Y, near.Z)), exit = MathF.Min(far.X, MathF.Min(far.Y, far.Z));
                if (enter <= 0 || enter > exit || enter > maxDistance) continue;
                var normal = new N.Vector3(enter == near.X ? -MathF.Sign(d.X) : 0, enter == near.Y ? -MathF.Sign(d.Y) : 0, enter == near.Z ? -MathF.Sign(d.Z) : 0);
                hits.Add(new RaycastHit { distance = enter, point = o + d * enter, normal = normal });
            }
            return hits.ToArray();
        }
    }
}
