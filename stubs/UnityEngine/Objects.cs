// Stand-in for the Unity engine, not the engine: objects, components, transforms, Instantiate, Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        // Copies children and components; references inside the original point to the copies.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(original, parent, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(c) is object value && map.TryGetValue(value, out var mapped)) f.SetValue(c, mapped);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            Transform from = original.transform, to = copy.transform;
            (to.lp, to.lr, to.ls, to.p) = (from.lp, from.lr, from.ls, parent);
            parent?.kids.Add(to);
            map[original] = copy;
            map[from] = to;
            foreach (var c in original.components.Where(c => c != from))
                copy.components.Add((Component)(map[c] = c.Clone()));
            foreach (var kid in from.kids) Copy(kid.gameObject, to, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.p == null || transform.p.gameObject.activeInHierarchy);
        /// <summary>
        /// Adds the component without sending Awake or OnEnable, unlike Unity, which calls them at
        /// once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component => components.Find(c => c is T) as T;
        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeSelf;
            activeSelf = value;
            if (value && !was) Engine.Wake(this);
            // Contacts end when an object leaves the hierarchy's active part.
            if (!value) Physics.contacts.RemoveWhere(c => !c.Item1.gameObject.activeInHierarchy || !c.Item2.gameObject.activeInHierarchy);
        }
        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component { }

    public class Camera : Component { }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal N.Vector3 lp, ls = N.Vector3.One;
        internal N.Quaternion lr = N.Quaternion.Identity;
        internal Transform p;
        internal readonly List<Transform> kids = new();
        const float Degree = Mathf.PI / 180;

        internal N.Vector3 Scale => p == null ? ls : p.Scale * ls;
        internal N.Quaternion Rot => p == null ? lr : p.Rot * lr;
        internal N.Vector3 Pos => p == null ? lp : p.Pos + N.Vector3.Transform(p.Scale * lp, p.Rot);

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => Pos;
            set => lp = p == null ? (N.Vector3)value : N.Vector3.Transform((N.Vector3)value - p.Pos, N.Quaternion.Inverse(p.Rot)) / p.Scale;
        }
        public Quaternion rotation
        {
            get => Rot;
            set => lr = p == null ? (N.Quaternion)value : N.Quaternion.Inverse(p.Rot) * value;
        }
        public Vector3 forward
        {
            get => N.Vector3.Transform(N.Vector3.UnitZ, Rot);
            set => rotation = N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(value.x, value.z),
                MathF.Atan2(-value.y, MathF.Sqrt(value.x * value.x + value.z * value.z)), 0);
        }
        public Vector3 right => N.Vector3.Transform(N.Vector3.UnitX, Rot);
        public Vector3 eulerAngles
        {
            get
            {
                N.Vector3 f = forward, r = right, up = N.Vector3.Transform(N.Vector3.UnitY, Rot);
                return new Vector3(Angle(MathF.Asin(Math.Clamp(-f.Y, -1, 1))), Angle(MathF.Atan2(f.X, f.Z)), Angle(MathF.Atan2(r.Y, up.Y)));
            }
            set => rotation = Euler(value.x, value.y, value.z);
        }
        static float Angle(float radians) => (radians / Degree % 360 + 360) % 360;
        static N.Quaternion Euler(float x, float y, float z) => N.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree);

        public Transform parent { get => p; set => SetParent(value); }
        public void SetParent(Transform parent)
        {
            N.Vector3 pos = Pos, scale = Scale;
            N.Quaternion rot = Rot;
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
            position = pos;
            rotation = rot;
            ls = scale / (parent?.Scale ?? N.Vector3.One);
        }
        public Transform GetChild(int index) => kids[index];
        public int childCount => kids.Count;

        public void Translate(float x, float y, float z) => position = Pos + N.Vector3.Transform(new N.Vector3(x, y, z), Rot);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) =>
            rotation = relativeTo == Space.World ? Euler(xAngle, yAngle, zAngle) * Rot : Rot * Euler(xAngle, yAngle, zAngle);
    }

    public static class Resources
    {
        /// <summary>
        /// Looks for a child named path under a root scene object called Resources, not in asset
        /// folders as Unity does; a miss gives null in both.
        /// </summary>
        public static T Load<T>(string path) where T : Object =>
            Engine.objects.Find(o => o.name == "Resources" && o.transform.p == null)?.transform.kids.Find(k => k.gameObject.name == path)?.gameObject as T;
    }
}
