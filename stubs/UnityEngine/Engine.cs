// Stand-in for Unity's engine: the frame loop and the host-facing entry (Engine), time, input,
// platform, PlayerPrefs, Resources, scene loading and a plain physics step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host program calls: register scenes, build prefabs, set input, run frames.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f, FixedStep = 0.02f;
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<(float due, Action action)> s_timers = new List<(float, Action)>();
        static readonly List<Action> s_posted = new List<Action>();
        static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static double s_fixedTime;
        static string s_sceneToLoad;
        internal static bool s_buildingAsset;
        internal static string s_activeScene = "";

        /// <summary>Input for the next frame only.</summary>
        public static bool MouseDown, MouseUp;
        public static float MouseX;
        public static Touch? TouchInput;
        public static KeyCode KeyDown = KeyCode.None;

        /// <summary>Set by Application.Quit: the host's run ends.</summary>
        public static bool QuitRequested;

        /// <summary>Exceptions thrown by scripts; like Unity, the frame goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        /// <summary>Builds an asset: no lifecycle, not found by Find, no physics.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            s_buildingAsset = true;
            try { return build(); } finally { s_buildingAsset = false; }
        }

        public static void LoadFirstScene(string name) { s_sceneToLoad = name; LoadRequestedScene(); }

        /// <summary>Whether the next frame will run at least one fixed step.</summary>
        public static bool FixedStepNextFrame { get { return s_fixedTime + FixedStep <= Time.time + FrameTime * Time.timeScale + 1e-6; } }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        /// <summary>One frame in Unity's order.</summary>
        public static void Frame()
        {
            // Every frame advances game time by exactly 1/60 s times timeScale, whereas Unity
            // measures the real time each frame took.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Action[] posted = s_posted.ToArray();
            s_posted.Clear();
            foreach (Action a in posted) Guard(a);
            StartBehaviours();
            float frameDelta = Time.deltaTime;
            while (s_fixedTime + FixedStep <= Time.time + 1e-6)
            {
                s_fixedTime += FixedStep;
                Time.deltaTime = FixedStep;
                foreach (MonoBehaviour b in Behaviours(true)) Call(b, "FixedUpdate", null);
                PhysicsStep(FixedStep);
            }
            Time.deltaTime = frameDelta;
            foreach (MonoBehaviour b in Behaviours(true)) Call(b, "Update", null);
            foreach (var timer in s_timers.Where(t => t.due <= Time.time + 1e-6).ToList())
            {
                s_timers.Remove(timer);
                Guard(timer.action);
            }
            DestroyPending();
            LoadRequestedScene();
            MouseDown = MouseUp = false;
            MouseX = 0;
            TouchInput = null;
            KeyDown = KeyCode.None;
        }

        /// <summary>Start for the behaviours that have not started yet.</summary>
        static void StartBehaviours()
        {
            foreach (MonoBehaviour b in Behaviours(false))
            {
                b.m_started = true;
                Call(b, "Start", null);
            }
        }

        internal static void Register(GameObject go) { if (!go.m_isAsset) s_objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return s_objects.Where(go => !go.m_destroyed).ToList(); }

        static IEnumerable<MonoBehaviour> Behaviours(bool started)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour b && b.enabled && b.m_awoken && b.m_started == started) yield return b;
                }
            }
        }

        /// <summary>Awake for the behaviours of an active scene object and its children.</summary>
        internal static void Awaken(GameObject go)
        {
            if (go.m_isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b && !b.m_awoken)
                {
                    b.m_awoken = true;
                    Call(b, "Awake", null);
                }
            }
            for (int i = 0; i < go.transform.childCount; i++) Awaken(go.transform.GetChild(i).gameObject);
        }

        /// <summary>Calls a script's method by name, private ones included, with one argument or none.</summary>
        internal static void Call(MonoBehaviour b, string method, object arg)
        {
            var key = (b.GetType(), method);
            if (!s_methods.TryGetValue(key, out MethodInfo m))
            {
                m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                s_methods[key] = m;
            }
            if (m == null || b.m_destroyed) return;
            Guard(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Console.Error.WriteLine(e);
            }
        }

        internal static void Invoke(MonoBehaviour b, string method, float delay)
        {
            s_timers.Add((Time.time + delay, () => Call(b, method, null)));
        }

        internal static void Post(Action action) { s_posted.Add(action); }

        internal static void Destroy(Object obj, float delay)
        {
            if (delay > 0) s_timers.Add((Time.time + delay, () => Destroy(obj, 0)));
            else if (!ReferenceEquals(obj, null)) s_pendingDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            Object[] pending = s_pendingDestroy.ToArray();
            s_pendingDestroy.Clear();
            foreach (Object o in pending)
            {
                if (o is GameObject go)
                {
                    go.transform.Detach();
                    DestroyTree(go);
                }
                else o.m_destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
            for (int i = 0; i < go.transform.childCount; i++) DestroyTree(go.transform.GetChild(i).gameObject);
        }

        internal static void RequestScene(string name) { s_sceneToLoad = name; }

        static void LoadRequestedScene()
        {
            if (s_sceneToLoad == null) return;
            string name = s_sceneToLoad;
            s_sceneToLoad = null;
            foreach (GameObject go in SceneObjects())
            {
                if (!go.transform.root.gameObject.m_keep) DestroyTree(go);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_touching.Clear();
            s_activeScene = name;
            s_scenes[name]();
            StartBehaviours();
        }

        /// <summary>
        /// Moves each free rigidbody (gravity, velocity, along its free axes), then tests each rigidbody's sphere against every
        /// other enabled collider; a pair that starts to touch sends OnTriggerEnter or OnCollisionEnter.
        /// </summary>
        static void PhysicsStep(float dt)
        {
            var active = SceneObjects().Where(go => go.activeInHierarchy).ToList();
            foreach (GameObject go in active)
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic) continue;
                // Gravity is applied to every non-kinematic body, and velocity is never slowed.
                // Unity lets a body turn gravity off and damps it by its drag.
                rb.velocity = rb.Constrained(rb.velocity + new Vector3(0, -9.81f, 0) * dt);
                go.transform.position += rb.velocity * dt;
            }
            var colliders = active.SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            var touching = new List<(Collider, Collider)>();
            // Contacts are looked for only from sphere colliders that carry a rigidbody, so two
            // boxes, or a box on a rigidbody, never report touching. Unity tests every shape pair
            // in which a rigidbody takes part.
            foreach (SphereCollider sphere in colliders.OfType<SphereCollider>().Where(s => s.GetComponent<Rigidbody>()))
            {
                foreach (Collider other in colliders)
                {
                    if (other.gameObject != sphere.gameObject && Touches(sphere, other)) touching.Add((sphere, other));
                }
            }
            // Only the start of a contact sends a message here. OnTriggerStay, OnTriggerExit,
            // OnCollisionStay and OnCollisionExit are never sent, though Unity sends them.
            var started = touching.Where(pair => !s_touching.Contains(pair)).ToList();
            s_touching.Clear();
            s_touching.UnionWith(touching);
            foreach ((Collider sphere, Collider other) in started)
            {
                Rigidbody rb = sphere.GetComponent<Rigidbody>();
                if (sphere.m_destroyed || other.m_destroyed) continue;
                if (sphere.isTrigger || other.isTrigger)
                {
                    sphere.gameObject.SendMessage("OnTriggerEnter", other);
                    other.gameObject.SendMessage("OnTriggerEnter", sphere);
                }
                else if (!rb.isKinematic)
                {
                    // An inelastic contact: the body stops moving into what it hit; nothing else is solved.
                    Vector3 normal = (sphere.transform.position - ClosestPoint(other, sphere.transform.position)).normalized;
                    float into = Vector3.Dot(rb.velocity, normal);
                    if (into < 0) rb.velocity -= normal * into;
                    sphere.gameObject.SendMessage("OnCollisionEnter", new Collision(other));
                    other.gameObject.SendMessage("OnCollisionEnter", new Collision(sphere));
                }
            }
        }

        static bool Touches(SphereCollider sphere, Collider other)
        {
            Vector3 center = sphere.transform.position;
            float reach = sphere.radius + (other is SphereCollider s ? s.radius : 0);
            return (center - ClosestPoint(other, center)).magnitude <= reach;
        }

        /// <summary>The point of a box collider (in its own rotated frame) nearest to p; a sphere's centre.</summary>
        internal static Vector3 ClosestPoint(Collider c, Vector3 p)
        {
            if (!(c is BoxCollider box)) return c.transform.position;
            Vector3 local = Quaternion.Inverse(c.transform.rotation) * (p - c.transform.position);
            Vector3 h = Vector3.Scale(box.size, c.transform.lossyScale) * 0.5f;
            var clamped = new Vector3(Math.Clamp(local.x, -h.x, h.x), Math.Clamp(local.y, -h.y, h.y), Math.Clamp(local.z, -h.z, h.z));
            return c.transform.position + c.transform.rotation * clamped;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>Game time in seconds, scaled by timeScale.</summary>
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// The width is fixed whatever the host does, whereas Unity reports the real screen width
        /// in pixels.
        /// </summary>
        public static int width = 1080;
    }

    public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>Set by the host; Android unless set.</summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Moved }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        /// <summary>
        /// Only "Mouse X" is read, from the host's input, and every other axis name gives 0. Unity
        /// reads each axis set up in its input manager, such as Horizontal, and throws for a name
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axisName == "Mouse X" ? Engine.MouseX : 0; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.MouseUp; }
        public static int touchCount { get { return Engine.TouchInput.HasValue ? 1 : 0; } }
        /// <summary>
        /// The index is ignored, and with no touch this throws InvalidOperationException from
        /// Nullable. Unity throws only for an index out of range.
        /// </summary>
        public static Touch GetTouch(int index) { return Engine.TouchInput.Value; }
        public static bool GetKeyDown(KeyCode key) { return Engine.KeyDown == key; }
    }

    /// <summary>Kept in a plain file in the working directory, one key=value a line.</summary>
    public static class PlayerPrefs
    {
        const string File = "PlayerPrefs.txt";
        static Dictionary<string, int> s_values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, int>();
                    if (System.IO.File.Exists(File))
                    {
                        foreach (string line in System.IO.File.ReadAllLines(File))
                        {
                            string[] kv = line.Split('=');
                            if (kv.Length == 2 && int.TryParse(kv[1], out int v)) s_values[kv[0]] = v;
                        }
                    }
                }
                return s_values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }

        /// <summary>
        /// Each SetInt rewrites the whole file at once. Unity keeps changes in memory and writes
        /// them on PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }

        public static void DeleteAll() { Values.Clear(); Save(); }

        static void Save() { System.IO.File.WriteAllLines(File, Values.Select(kv => kv.Key + "=" + kv.Value)); }
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>The text of Resources/&lt;path&gt;.xml (or .txt) beside the program; null if there is none.</summary>
        public static Object Load(string path)
        {
            // Only .xml and .txt files are found, and any result is a TextAsset. Unity's
            // Resources.Load finds an asset of any type under a Resources folder.
            foreach (string ext in new[] { ".xml", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame, every object not kept is destroyed and the named scene is built.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.s_activeScene }; }
    }
}
