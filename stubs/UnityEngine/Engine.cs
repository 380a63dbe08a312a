// Stand-in for the Unity engine (UnityEngine): the player loop, driven by the host program
// (Reset, Frame, Run, Asset, SceneBuilder), with messages, coroutines, invokes and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string methodName; public float due, rate; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static bool inFrame;
        static int pendingScene = -1;
        static double fixedAccumulator;

        public static Action<int> SceneBuilder;

        // Set by Application.Quit: the host stops its loop.
        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            // Like quitting: every object gets OnDisable and OnDestroy, so static registrations are released.
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (ScriptableObject so in scriptables.ToArray()) DestroyNow(so);
            objects.Clear(); scriptables.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
            inFrame = false; pendingScene = -1; fixedAccumulator = 0; QuitRequested = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Unload(); Cursor.Reset();
            SceneManagement.SceneManager.activeIndex = 0;
        }

        public static GameObject Asset(string name) { return new GameObject(name, false, true); }

        public static void Run(int frames, float deltaTime = 1f / 60f) { for (int i = 0; i < frames && !QuitRequested; i++) Frame(deltaTime); }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            Time.Advance(deltaTime);
            Input.NextFrame();
            StartPass();
            float frameDelta = Time.deltaTime;
            fixedAccumulator += frameDelta;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                Broadcast("FixedUpdate");
                Physics.Step();
                Time.EndFixed(frameDelta);
                StartPass();
            }
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(c => c.wait switch
            {
                WaitForEndOfFrame => false,
                WaitForSeconds => c.frame < Time.frameCount && Time.time >= c.until,
                Coroutine n => n.done,
                CustomYieldInstruction y => !y.keepWaiting,
                _ => c.frame < Time.frameCount,
            });
            Broadcast("LateUpdate");
            // With nothing rendered, end-of-frame waits resume right after LateUpdate here,
            // whereas Unity resumes them after cameras and GUI have rendered.
            ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
            foreach (var p in destroyQueue.ToArray())
                if (p.Value <= Time.time) { destroyQueue.Remove(p); DestroyNow(p.Key); }
            inFrame = false;
            if (pendingScene >= 0) { int i = pendingScene; pendingScene = -1; LoadScene(i); }
        }

        // The host's side of the application losing or regaining focus on a device.
        public static void Pause(bool paused) { foreach (Component c in LiveComponents()) Call(c, "OnApplicationPause", paused, false); }

        // ---- Objects ----
        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(go => !go.isAsset && !go.destroyed).ToArray(); }
        internal static List<Transform> Roots() { return LiveObjects().Where(go => go.transform.parent == null).Select(go => go.transform).ToList(); }
        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
        }
        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (GameObject go in LiveObjects())
                if (go.Live)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && go.Live) yield return c;
        }
        static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToArray())
                foreach (Component c in go.components.ToArray())
                    if (go.Live && !c.destroyed) Awaken(c);
        }
        internal static void Awaken(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (!c.destroyed && c.gameObject.Live && Enabled(c) && !c.enableSent) { c.enableSent = true; Send(c, "OnEnable"); }
        }
        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root).ToArray())
            {
                StopCoroutines(co => co.owner.gameObject == go);
                foreach (Component c in go.components.ToArray())
                    if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform is skipped without any message in this stub, unlike Unity, which logs an
            // error that a Transform can't be destroyed and points to destroying the game object
            // instead.
            if (!obj || obj is Transform) return;
            if (obj is ScriptableObject so)
            {
                Send(so, "OnDisable"); Send(so, "OnDestroy");
                so.destroyed = true; scriptables.Remove(so);
                return;
            }
            var gos = obj is GameObject g ? Hierarchy(g).ToList() : new List<GameObject>();
            var comps = obj is Component one ? new List<Component> { one } : gos.SelectMany(x => x.components).ToList();
            foreach (Component c in comps) if (c.enableSent) { c.enableSent = false; Send(c, "OnDisable"); }
            foreach (Component c in comps) if (c.awoken) Send(c, "OnDestroy");
            foreach (Component c in comps)
            {
                c.destroyed = true;
                StopCoroutines(co => co.owner == c);
                invokes.RemoveAll(i => i.owner == c);
                if (!(obj is GameObject)) c.gameObject.components.Remove(c);
            }
            foreach (GameObject x in gos) { x.destroyed = true; objects.Remove(x); }
            if (obj is GameObject root) root.transform.SetParentRaw(null);
        }

        internal static void LoadScene(int index)
        {
            // Only a load requested during Frame waits for the end of that frame; one made outside
            // Frame, such as by the host, happens at once, unlike Unity, where
            // SceneManager.LoadScene always completes in the next frame.
            if (inFrame) { pendingScene = index; return; }
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            SceneManagement.SceneManager.activeIndex = index;
            SceneBuilder?.Invoke(index);
            foreach (Component c in LiveComponents()) Call(c, "OnLevelWasLoaded", index, false);
        }

        internal static void DimensionsChanged(GameObject root)
        {
            foreach (GameObject go in root == null ? LiveObjects() : Hierarchy(root))
                if (go.Live && go.transform is RectTransform)
                    foreach (Component c in go.components.ToArray()) Call(c, "OnRectTransformDimensionsChange", null, false);
        }

        // ---- Messages ----
        static void StartPass()
        {
            foreach (Component c in LiveComponents())
                if (!c.started && Enabled(c))
                {
                    c.started = true;
                    if (Call(c, "Start", null, false) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
                }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in LiveComponents())
                if (c.started && Enabled(c)) Call(c, message, null, false);
        }

        internal static void Send(Object target, string message) { Call(target, message, null, false); }

        internal static bool SendToObject(GameObject go, string message, object value)
        {
            if (!go || !go.Live) return false;
            bool got = false;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && Find(c.GetType(), message).Length > 0)
                {
                    got = true;
                    if (Call(c, message, value, false) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
                }
            return got;
        }

        static MethodInfo[] Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters));
            return methods[(type, name)] = list.ToArray();
        }

        // Calls the method of that name (0 or 1 parameter); an exception inside it is logged, as Unity does.
        internal static object Call(Object target, string name, object arg, bool logMissing)
        {
            MethodInfo[] found = Find(target.GetType(), name);
            MethodInfo m = arg != null
                ? found.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0)
                : found.FirstOrDefault(x => x.GetParameters().Length == 0) ?? found.FirstOrDefault();
            if (m == null)
            {
                if (logMissing) Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- Coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Finish(c); Debug.LogException(e); return; }
            if (!more)
            {
                Finish(c);
                foreach (Coroutine waiting in coroutines.Where(w => w.wait == c).ToArray()) Step(waiting);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = StartCoroutine(c.owner, nested, null);
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
            c.wait = y;
            c.frame = Time.frameCount;
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToArray()) Finish(c);
        }

        static void ResumeCoroutines(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && due(c)) Step(c);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.due) continue;
                if (i.rate < 0f) invokes.Remove(i); else i.due += i.rate;
                if (Find(i.owner.GetType(), i.methodName).Length == 0) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
                else Call(i.owner, i.methodName, null, false);
            }
        }
    }
}
