// Stand-in for the Unity engine's player loop: the loaded scene's objects, the messages found by name
// (OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, invokes) and the frame, which is the
// host's own call, as the engine runs a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static bool loading;
        static float fixedTimeLeft;

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool quitRequested;

        /// <summary>
        /// Destroys the old scene's objects, builds the new one without messages, as a saved scene is
        /// loaded, then enables what is active in it. Its Starts run on the next frame.
        /// </summary>
        public static void LoadScene(Action build)
        {
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parent == null) go.DestroyNow();
            objects.Clear();
            components.Clear();
            invokes.Clear();
            quitRequested = false;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (Component c in components.ToArray())
                if (c is Behaviour b && b && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>The first object made with that name that is active in the hierarchy, else the first inactive one.</summary>
        public static GameObject Find(string name) =>
            objects.FirstOrDefault(o => o && o.name == name && o.activeInHierarchy) ?? objects.FirstOrDefault(o => o && o.name == name);

        public static IEnumerable<GameObject> Objects => objects.Where(o => o).ToArray();

        /// <summary>
        /// One frame of the given length: input edges, pending Starts, FixedUpdate and the physics step
        /// as often as the frame's time needs, Update, due invokes, LateUpdate, then time moves on.
        /// </summary>
        public static void Frame(float seconds)
        {
            Input.BeginFrame();
            Time.deltaTime = seconds;
            foreach (MonoBehaviour mb in Live())
                if (!mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            fixedTimeLeft += seconds;
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Rigidbody.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = seconds;
            Call("Update");
            foreach (var invoke in invokes.Where(i => i.due < Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.target) Send(invoke.target, invoke.method, null, true);
            }
            Call("LateUpdate");
            Time.time += seconds;
        }

        /// <summary>An engine message with a value, such as OnApplicationPause, to every running script.</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in Live()) Send(mb, message, value, true);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            components.OfType<MonoBehaviour>().ToArray().Where(mb => mb && mb.enabled && mb.gameObject.activeInHierarchy);

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.started) Send(mb, message);
        }

        internal static void HierarchyActiveChanged(Transform t, bool nowActive)
        {
            foreach (Component c in t.gameObject.components.ToArray())
                if (c is Behaviour b && b && b.enabled) Send(b, nowActive ? "OnEnable" : "OnDisable");
            foreach (Transform child in t.children.ToArray())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child, nowActive);
        }

        /// <summary>
        /// Calls a method by name, public or private. An engine message is held back while a scene
        /// loads; a SendMessage passes its value to the form that takes one, else calls the one without.
        /// </summary>
        internal static bool Send(Behaviour target, string method, object value = null, bool sendMessage = false)
        {
            if (loading && !sendMessage) return false;
            MethodInfo m = Method(target.GetType(), method, true);
            object[] args = null;
            if (m != null && sendMessage && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                args = new[] { value };
            else m = Method(target.GetType(), method, false);
            if (m == null) return false;
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }

        static MethodInfo Method(Type type, string name, bool oneParameter)
        {
            if (methods.TryGetValue((type, name, oneParameter), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == (oneParameter ? 1 : 0));
            return methods[(type, name, oneParameter)] = found;
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Editor drawing: nothing is drawn outside the editor.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
