// Stand-in for the Unity engine, not the engine: scene, frames, messages, time, input; the host runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new();
        static readonly HashSet<MonoBehaviour> awoken = new(), started = new();

        // One frame: pending scene load, physics, Start, then Update over the objects as they stood.
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            if (SceneManager.pending is int scene)
            {
                SceneManager.pending = null;
                objects.Clear();
                awoken.Clear();
                started.Clear();
                Physics.contacts.Clear();
                SceneManager.scenes[scene]();
                foreach (var o in objects.Where(o => o.transform.parent == null).ToArray()) Wake(o);
            }
            // Physics steps once per Tick with this frame's deltaTime, whereas Unity steps at a
            // fixed timestep, zero or more times per frame.
            Physics.Step();
            MonoBehaviour[] behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours)
                if (b.gameObject.activeInHierarchy && started.Add(b)) Send(b, "Start");
            foreach (var b in behaviours) Send(b, "Update");
            Input.last = new(Input.held);
        }

        internal static T[] Active<T>() where T : Component =>
            objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();

        internal static void Wake(GameObject o)
        {
            if (!o.activeInHierarchy) return;
            foreach (var b in o.components.OfType<MonoBehaviour>().ToArray())
            {
                if (awoken.Add(b)) Send(b, "Awake");
                Send(b, "OnEnable");
            }
            foreach (var kid in o.transform.kids.ToArray()) Wake(kid.gameObject);
        }

        internal static void Send(GameObject o, string message, object argument)
        {
            foreach (var b in o.components.OfType<MonoBehaviour>().ToArray()) Send(b, message, argument);
        }

        static void Send(MonoBehaviour b, string message, params object[] arguments)
        {
            if (b.gameObject.activeInHierarchy)
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode { None, A, D, R, S, W, Space, Escape, LeftShift, Mouse0, Mouse1 }

    public static class Input
    {
        public static HashSet<KeyCode> held = new();
        public static float mouseX, mouseY;
        internal static HashSet<KeyCode> last = new();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => last.Contains(KeyCode.Mouse0 + button) && !GetKey(KeyCode.Mouse0 + button);
        /// <summary>
        /// Keyboard axes jump straight to −1, 0 or 1, and unknown names give 0, whereas Unity
        /// smooths keyboard axes and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.A),
            "Vertical" => Axis(KeyCode.W, KeyCode.S),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => 0,
        };
        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting, and the process keeps running until its host stops, unlike a Unity
        /// player, which exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Scene-building methods by build index, filled by the host.
        public static readonly List<Action> scenes = new();
        internal static int? pending;
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    }
}
