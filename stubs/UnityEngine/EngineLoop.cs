// Plain stand-in of the engine's player loop, written for this project: scene registry, activation, engine
// messages, the frame order (Start, FixedUpdate + physics step, Update, coroutines, LateUpdate, OnGUI once per
// event, end of frame, destroys), coroutines, Instantiate's cloning and level loading. The Host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
        static readonly List<KeyValuePair<Collider, Collider>> s_TriggerStays = new List<KeyValuePair<Collider, Collider>>();
        static float s_FixedAccumulator;
        static string s_PendingLevel;
        static AsyncOperation s_PendingOperation;

        public static bool editorMode;
        public static bool quitRequested;

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
        public static bool HasScene(string name) { return name != null && s_Scenes.ContainsKey(name); }

        /// <summary>Empties the world and the clocks (tests start from here).</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_Roots.ToList()) DestroyNow(g);
            s_Roots.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_TriggerStays.Clear();
            s_FixedAccumulator = 0; s_PendingLevel = null; quitRequested = false;
            Time.Reset();
            Input.Reset();
        }

        /// <summary>Destroys the scene's objects (but those kept by DontDestroyOnLoad) and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject g in s_Roots.ToList()) if (!g.m_DontDestroyOnLoad) DestroyNow(g);
            s_Scenes[name]();
        }

        internal static AsyncOperation LoadLevelAsync(string name)
        {
            if (!HasScene(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return null; }
            s_PendingLevel = name;
            return s_PendingOperation = new AsyncOperation();
        }

        /// <summary>Marks a scene object as a prefab: it stays out of the scene's callbacks and finds, and its clones are live.</summary>
        public static GameObject Prefab(GameObject go) { go.m_IsPrefab = true; return go; }

        public static IEnumerable<GameObject> Roots { get { return s_Roots.ToList(); } }

        /// <summary>Adds and removes a trigger contact: OnTriggerStay reaches both sides every physics step between.</summary>
        public static void SetTriggerStay(Collider trigger, Collider other, bool staying)
        {
            s_TriggerStays.RemoveAll(p => p.Key == trigger && p.Value == other);
            if (staying) s_TriggerStays.Add(new KeyValuePair<Collider, Collider>(trigger, other));
        }

        // ---- one frame, in Unity's order ----
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            RunStarts();
            s_FixedAccumulator += Time.deltaTime;
            // Every owed fixed step runs, however long the frame, whereas Unity caps a frame's
            // delta at Time.maximumDeltaTime and so limits the steps; with a fixedDeltaTime of
            // 0.02, a 0.5 frame gives 25 FixedUpdate calls here.
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                foreach (Rigidbody rb in FindAll(typeof(Rigidbody)).Cast<Rigidbody>().ToList()) rb.Simulate(Time.fixedDeltaTime);
                foreach (var pair in s_TriggerStays.ToList())
                {
                    if (!pair.Key || !pair.Value) { s_TriggerStays.Remove(pair); continue; }
                    Message(pair.Key.gameObject, "OnTriggerStay", pair.Value);
                    Message(pair.Value.gameObject, "OnTriggerStay", pair.Key);
                }
                Time.deltaTime = frameDelta;
            }
            Broadcast("Update");
            RunCoroutines(null);
            Broadcast("LateUpdate");
            // In editor mode OnGUI is skipped for every behaviour, while Unity also sends it to
            // ExecuteInEditMode scripts when the Game view receives an event.
            if (!editorMode)
            {
                GUI.BeginFrame();
                do Broadcast("OnGUI"); while (GUI.NextEvent());
                GUI.EndFrame();
            }
            RunCoroutines(typeof(WaitForEndOfFrame));
            foreach (var d in s_Destroys.ToList())
                if (d.Value <= Time.time) { s_Destroys.Remove(d); if (d.Key) DestroyNow(d.Key); }
            if (s_PendingLevel != null)
            {
                string level = s_PendingLevel;
                s_PendingLevel = null;
                LoadScene(level);
                s_PendingOperation.m_Done = true;
                // OnLevelWasLoaded always gets 0 here, whereas Unity passes the build index of the
                // level that was loaded.
                foreach (GameObject g in Live()) Message(g, "OnLevelWasLoaded", 0);
            }
            Input.EndFrame();
        }

        static IEnumerable<GameObject> Live() { return AllObjects().Where(g => g.activeInHierarchy).ToList(); }
        static bool Receives(MonoBehaviour mb)
        {
            return !editorMode || mb.GetType().IsDefined(typeof(ExecuteInEditMode), true);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.m_Started).ToList())
                if (mb && mb.isActiveAndEnabled && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start", null, false); }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(b => b.enabled && Receives(b)).ToList();
        }

        static void Broadcast(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb && mb.isActiveAndEnabled && mb.m_Started) Call(mb, method, null, false);
        }

        // ---- messages ----
        public static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            MethodInfo[] found = Methods(type, name);
            return found.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? found.FirstOrDefault();
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return s_Methods[key] = list.ToArray();
        }

        /// <summary>Calls the method of that name on one behaviour; returns whether it had one.</summary>
        static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] methods = Methods(mb.GetType(), name);
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static bool Message(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
                if (mb && Receives(mb)) received |= Call(mb, name, arg, true);
            return received;
        }

        // ---- registry and activation ----
        internal static void Register(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static bool IsInScene(GameObject go) { return s_Roots.Contains(go); }

        internal static void Reparent(Transform t, Transform parent)
        {
            List<GameObject> subtree = Subtree(t.gameObject);
            List<bool> before = subtree.Select(g => g.activeInHierarchy).ToList();
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else s_Roots.Remove(t.gameObject);
            t.m_Parent = parent;
            if (parent != null) parent.m_Children.Add(t); else s_Roots.Add(t.gameObject);
            for (int i = 0; i < subtree.Count; i++) if (before[i] != subtree[i].activeInHierarchy) SetLive(subtree[i], !before[i]);
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].transform.m_Children.Select(c => c.gameObject));
            return list;
        }

        static IEnumerable<GameObject> AllObjects() { return s_Roots.ToList().SelectMany(Subtree); }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Live().Cast<Object>();
            return Live().SelectMany(g => g.m_Components).Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).Cast<Object>().ToList();
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.m_Parent; t != null; t = t.m_Parent) path = t.name + "/" + path;
            return "/" + path;
        }

        internal static void SetLive(GameObject go, bool live)
        {
            foreach (Component c in go.m_Components.ToList())
                if (live) Activate(c);
                else if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, r => true);
                    if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; if (Receives(mb)) Call(mb, "OnDisable", null, false); }
                }
        }

        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !Receives(mb)) { c.m_Awoken = true; return; }
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake", null, false); }
            if (mb && mb.enabled && !mb.m_EnabledCalled && mb.gameObject.activeInHierarchy) { mb.m_EnabledCalled = true; Call(mb, "OnEnable", null, false); }
        }

        internal static void SetEnabled(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || !Receives(mb)) return;
            if (enabled && !mb.m_EnabledCalled) { mb.m_EnabledCalled = true; Call(mb, "OnEnable", null, false); }
            else if (!enabled && mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Call(mb, "OnDisable", null, false); }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) SetLive(go, false);
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyComponent(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Roots.Remove(go);
                go.m_Destroyed = true;
            }
            else if (obj is Component c && !(c is Transform)) { if (c.gameObject.activeInHierarchy && c is MonoBehaviour mb) { StopCoroutines(mb, r => true); SetEnabled(mb, false); } DestroyComponent(c); c.gameObject.m_Components.Remove(c); }
            else if (!(obj is Component)) obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_Awoken && Receives(mb)) Call(mb, "OnDestroy", null, false);
            s_Coroutines.RemoveAll(r => r.m_Owner == c);
            c.m_Destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner && match(c)).ToList()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void Step(Coroutine co)
        {
            while (co.m_Stack.Count > 0)
            {
                bool more;
                try { more = co.m_Stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.m_Stack.Clear(); break; }
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = co.m_Stack.Peek().Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void RunCoroutines(Type phase)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (co.m_Done || !s_Coroutines.Contains(co)) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { s_Coroutines.Remove(co); continue; }
                object w = co.m_Wait;
                Type waitPhase = w is WaitForEndOfFrame ? w.GetType() : null;
                if (waitPhase != phase) continue;
                if (w is WaitForSeconds && Time.time < co.m_ResumeTime) continue;
                if (w is Coroutine inner && !inner.m_Done) continue;
                if (w is AsyncOperation op && !op.isDone) continue;
                Step(co);
            }
        }

        /// <summary>Runs OnDrawGizmos on every live behaviour and returns what the drawers and Debug.DrawLine drew.</summary>
        public static List<string> DrawGizmos()
        {
            Gizmos.s_Drawn.Clear();
            foreach (GameObject g in Live())
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                {
                    Gizmos.color = Color.white;
                    Call(mb, "OnDrawGizmos", null, false);
                }
            Debug.s_Lines.RemoveAll(l => l.Value < Time.time);
            return Gizmos.s_Drawn.Concat(Debug.s_Lines.Select(l => l.Key)).ToList();
        }
    }

    /// <summary>Instantiate: clones an object's hierarchy with its components' serialized fields, pointing references into
    /// the original hierarchy at the clone's own objects (Unity's rule: public or [SerializeField] fields of scripts,
    /// all fields of engine components).</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneObject(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            EngineLoop.Register(root);
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (root.activeInHierarchy) foreach (GameObject g in EngineLoop.Subtree(root)) if (g.activeInHierarchy) foreach (Component c in g.m_Components.ToList()) EngineLoop.Activate(c);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, t) { layer = source.layer, tag = source.tag, m_ActiveSelf = source.m_ActiveSelf, hideFlags = source.hideFlags };
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.m_Components.Skip(1).Where(c => !c.m_Destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Assembly s_Engine = typeof(Object).Assembly;

        /// <summary>A new script's serialized strings, arrays and lists start empty rather than null, as the inspector gives them.</summary>
        internal static void FillSerialized(object o)
        {
            for (Type t = o.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(t.Assembly == s_Engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    bool copied;
                    object value = CopyValue(f.GetValue(from), map, t.Assembly == s_Engine, depth, out copied);
                    if (copied) f.SetValue(to, value);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth, out bool copied)
        {
            copied = true;
            // A null field of a serializable class type stays null in the clone, whereas Unity's
            // serializer gives such a field a new instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) { object m; return map.TryGetValue(o, out m) ? m : o; }
            // Delegate fields are copied here, with their targets moved to the clone's objects,
            // whereas Unity does not serialize C# delegates, so its clones keep what the new
            // instance's constructor set.
            if (v is Delegate d) return Remap(d, map);
            if (depth > 8) { copied = false; return null; }
            Type type = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                // Arrays and lists nested inside arrays or lists are copied here, whereas Unity
                // does not serialize such nested collections.
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine, depth + 1, out _), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map, engine, depth + 1, out _));
                return list;
            }
            if (type.Assembly == s_Engine && type.IsValueType) return v;
            if (engine && !(type.Assembly == s_Engine || type.IsSerializable)) return v;
            if (!type.IsSerializable && type.Assembly != s_Engine) { copied = false; return null; }
            // The copy takes the value's runtime type, whereas Unity, without SerializeReference,
            // serializes a plain field by its declared type, so a derived instance comes back as
            // the base type.
            object clone = type.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, clone, map, depth + 1);
            return clone;
        }

        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                object target;
                result = Delegate.Combine(result, single.Target != null && map.TryGetValue(single.Target, out target)
                    ? Delegate.CreateDelegate(single.GetType(), target, single.Method) : single);
            }
            return result;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeTime;
        internal bool m_Done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress reads 0.9 until the load is done and then 1, whereas Unity's value rises
        /// gradually toward 0.9 while the scene loads.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0.9f; } }
    }
}
