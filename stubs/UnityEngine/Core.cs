// Stand-in of the Unity engine core: objects, game objects, components, transforms, behaviours, coroutines, time, input, resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Unity's ToString adds the type in parentheses after the name; this returns the name
        /// alone.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { if (obj) Engine.destroy_queue.Add(obj); }

        /// <summary>
        /// For a child object this keeps its whole root hierarchy, while Unity applies
        /// DontDestroyOnLoad only to root objects and warns otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.scene_objects.Where(g => g && g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, null, false, default, default); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Clone(original, parent, false, default, default); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, true, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true, keep, asset;
        /// <summary>
        /// A plain field here takes any string, while Unity's tag setter throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            asset = Engine.making_asset > 0;
            if (!asset) Engine.scene_objects.Add(this);
            Attach(new Transform());
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active_self; } }
        public bool activeInHierarchy { get { return active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        internal void Attach(Component c)
        {
            c.go = this;
            c.name = name;
            components.Add(c);
        }

        /// <summary>
        /// Deactivating here stops coroutines under the object but sends no OnDisable, which Unity
        /// sends to each enabled behaviour that goes inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active_self == value) return;
            bool was = activeInHierarchy;
            active_self = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            if (was && !activeInHierarchy) Engine.StopCoroutinesUnder(this);
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// Unity's AddComponent also adds components named by RequireComponent; this stub adds only
        /// the one asked for.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                t.CopyFrom(transform);
                foreach (Transform child in transform.children) child._parent = t;
                t.children.AddRange(transform.children);
                if (transform.parent) transform.parent.children[transform.parent.children.IndexOf(transform)] = t;
                t._parent = transform._parent;
                c.go = this;
                c.name = name;
                components[0] = t;
                return t;
            }
            Attach(c);
            if (Engine.cloning == 0) Engine.Wake(new List<Component> { c });
            return c;
        }

        /// <summary>
        /// Only whole names are matched here; Unity's GameObject.Find also accepts a path made of a
        /// parent's name, a slash and a child's name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.scene_objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }

        /// <summary>
        /// A tag never defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.scene_objects.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 local_position;
        Quaternion local_rotation = Quaternion.identity;
        Vector3 local_scale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal void CopyFrom(Transform t)
        {
            local_position = t.local_position;
            local_rotation = t.local_rotation;
            local_scale = t.local_scale;
        }

        public Vector3 localPosition { get { return local_position; } set { local_position = value; } }
        public Quaternion localRotation { get { return local_rotation; } set { local_rotation = value; } }
        public Vector3 localScale { get { return local_scale; } set { local_scale = value; } }
        public Vector3 localEulerAngles { get { return local_rotation.eulerAngles; } set { local_rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? local_position : _parent.TransformPoint(local_position); }
            set { local_position = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? local_rotation : _parent.rotation * local_rotation; }
            set { local_rotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return _parent == null ? local_scale : Vector3.Scale(_parent.lossyScale, local_scale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                local_scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = local_rotation * Vector3.Scale(local_scale, p) + local_position;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (_parent == null ? p : _parent.InverseTransformPoint(p)) - local_position;
            v = Quaternion.Inverse(local_rotation) * v;
            return new Vector3(Div(v.x, local_scale.x), Div(v.y, local_scale.y), Div(v.z, local_scale.z));
        }

        public void Rotate(Vector3 euler) { local_rotation = local_rotation * Quaternion.Euler(euler); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Vector3 n = axis.normalized * (float)Math.Sin(angle * Math.PI / 360.0);
            var q = new Quaternion(n.x, n.y, n.z, (float)Math.Cos(angle * Math.PI / 360.0));
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            // Turning a behaviour off sends no OnDisable here, unlike Unity; only turning it on
            // sends OnEnable.
            set
            {
                bool was = _enabled;
                _enabled = value;
                if (!was && value && awoken && go.activeInHierarchy) Engine.Send(this, "OnEnable");
            }
        }
        internal bool awoken, started;
        public bool isActiveAndEnabled { get { return _enabled && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!go.activeInHierarchy)
            {
                Engine.LogError("Coroutine '" + methodName + "' couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Engine.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result = Engine.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return result is IEnumerator e ? Engine.StartRoutine(this, methodName, e) : null;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == (object)this && c.method == methodName)) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == (object)this)) c.done = true;
        }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time }); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }

        /// <summary>
        /// Unity's print goes through Debug.Log; this writes straight to the console.
        /// </summary>
        public static void print(object message) { Console.WriteLine(message); }
    }

    public class YieldInstruction { }

    public class CustomYieldInstruction : YieldInstruction
    {
        public virtual bool keepWaiting { get { return false; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal IEnumerator routine;
        internal object waiting;
        internal float resume_at;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> held = new HashSet<string>(), was_held = new HashSet<string>();
        internal static string[] joysticks = new string[0];

        /// <summary>
        /// An axis never set reads 0 here, where Unity throws for an axis not set up in the input
        /// manager; unknown buttons likewise just read as not held instead of throwing.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !was_held.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return !held.Contains(buttonName) && was_held.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        public static string[] GetJoystickNames() { return joysticks; }
    }

    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        /// <summary>
        /// Where Unity returns null for a path with no asset, this hands back a blank object of the
        /// requested type, named after the last path segment and kept outside the scene, and
        /// returns that same blank on later calls until it is destroyed.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object o) && systemTypeInstance.IsInstanceOfType(o)) return o;
            string key = systemTypeInstance.FullName + ":" + path;
            if (!blanks.TryGetValue(key, out o) || !o)
            {
                Engine.making_asset++;
                o = systemTypeInstance == typeof(GameObject) ? new GameObject() : (Object)Activator.CreateInstance(systemTypeInstance, true);
                Engine.making_asset--;
                o.name = path.Substring(path.LastIndexOf('/') + 1);
                blanks[key] = o;
            }
            return o;
        }

        internal static void ResetState() { assets.Clear(); blanks.Clear(); }
    }

    internal static class Engine
    {
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal float at; }

        internal static readonly List<GameObject> scene_objects = new List<GameObject>();
        internal static readonly List<Object> destroy_queue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<string> errors = new List<string>();
        internal static int making_asset, holding_awake, cloning;
        internal static readonly List<Component> held_awake = new List<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void LogError(string message)
        {
            errors.Add(message);
            Console.Error.WriteLine(message);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            }
            return methods[(type, name, args)] = found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogError(e.InnerException.ToString());
                return null;
            }
        }

        // Sends a Unity message to one behaviour; a coroutine when the method returns IEnumerator.
        internal static void Send(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            MethodInfo m = FindMethod(c.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            object result = Call(c, m, arg == null ? null : new[] { arg });
            if (result is IEnumerator e) StartRoutine(mb, message, e);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, string name, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, method = name, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                co.done = true;
                return;
            }
            co.waiting = co.routine.Current;
            co.frame = Time.frameCount;
            if (co.waiting is WaitForSeconds w) co.resume_at = Time.time + w.seconds;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds _: return Time.time >= co.resume_at - 1e-5f;
                case WaitForEndOfFrame _: return false;
                case CustomYieldInstruction c: return !c.keepWaiting;
                // A yielded Coroutine falls here and resumes on the next frame, whereas in Unity
                // yielding a started coroutine waits until that coroutine finishes.
                default: return co.frame < Time.frameCount;
            }
        }

        static bool Alive(Coroutine co) { return !co.done && co.owner && co.owner.go.activeInHierarchy; }

        internal static void StopCoroutinesUnder(GameObject g)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner && c.owner.go.transform.IsUnder(g.transform))) c.done = true;
        }

        static bool IsUnder(this Transform t, Transform ancestor)
        {
            for (; t != null; t = t._parent) if (t == (object)ancestor) return true;
            return false;
        }

        // Awake (and OnEnable) on components of active objects, unless a scene is being built or a prefab made.
        internal static void Wake(List<Component> list)
        {
            if (making_asset > 0 || list.Count == 0 || list[0].go.asset) return;
            if (holding_awake > 0) { held_awake.AddRange(list); return; }
            foreach (Component c in list)
            {
                if (c is Behaviour b && !b.awoken && !b.destroyed && b.go.activeInHierarchy)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                    if (b.enabled && b.go.activeInHierarchy) Send(b, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject g)
        {
            var list = new List<Component>();
            Collect(g.transform, list);
            foreach (Component c in list)
            {
                if (c is Behaviour b && b.awoken && b.enabled) Send(b, "OnEnable");
            }
            Wake(list.Where(c => c is Behaviour b && !b.awoken).ToList());
        }

        static void Collect(Transform t, List<Component> list)
        {
            list.AddRange(t.go.components.Where(c => !c.destroyed));
            foreach (Transform child in t.children.ToList()) Collect(child, list);
        }

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            // An original that is neither a game object nor a component has no gameObject to read
            // here, while Unity's Instantiate also copies other objects, such as a
            // ScriptableObject.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var made = new List<Component>();
            cloning++;
            GameObject copy = CopyHierarchy(source, map, made);
            cloning--;
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (parent != null)
            {
                Transform t = copy.transform;
                Vector3 lp = t.localPosition, ls = t.localScale;
                Quaternion lr = t.localRotation;
                t.parent = parent;
                t.localPosition = lp;
                t.localRotation = lr;
                t.localScale = ls;
            }
            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            Wake(made);
            return (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map, List<Component> made)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active_self = source.active_self };
            map[source] = copy;
            foreach (Component c in source.components.Where(c => !c.destroyed))
            {
                Component n = c is Transform && !(c is RectTransform) ? copy.transform : copy.AddComponent(c.GetType());
                if (n is Transform nt) nt.CopyFrom((Transform)c);
                if (n is Behaviour nb) nb.enabled = ((Behaviour)c).enabled;
                map[c] = n;
                made.Add(n);
            }
            foreach (Transform child in source.transform.children.Where(t => t))
            {
                GameObject cc = CopyHierarchy(child.gameObject, map, made);
                cc.transform._parent = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        /// <summary>
        /// Every instance field not marked NonSerialized is copied, private ones included, and
        /// reference values other than engine objects, arrays and List&lt;&gt; stay shared with the
        /// original; Unity's Instantiate copies only serialized fields and gives serializable
        /// classes their own copies.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // End of frame: OnDestroy, then the object is gone.
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                var list = new List<Component>();
                Collect(g.transform, list);
                // No OnDisable is sent before OnDestroy here, while Unity sends OnDisable first to
                // each enabled behaviour of an active object.
                foreach (Component c in list) if (c is Behaviour b && b.awoken) Send(c, "OnDestroy");
                foreach (Component c in list) { c.destroyed = true; c.go.destroyed = true; }
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                scene_objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                // Unity refuses to destroy a Transform component; nothing here checks for one.
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void FlushDestroys()
        {
            while (destroy_queue.Count > 0)
            {
                Object o = destroy_queue[0];
                destroy_queue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return scene_objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<MonoBehaviour>().Where(b => !b.destroyed && b.awoken && b.enabled).ToList();
        }

        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Physics2D.SendTriggers();
            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.enabled && b.go.activeInHierarchy) Send(b, "Update");
            foreach (Coroutine co in coroutines.ToList()) if (Alive(co) && Ready(co)) Advance(co);
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(i);
                // A missing method is skipped silently here, where Unity logs that the invoked
                // method couldn't be called.
                MethodInfo m = i.owner ? FindMethod(i.owner.GetType(), i.method, 0) : null;
                if (m != null) Call(i.owner, m, null);
            }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && b.enabled && b.go.activeInHierarchy) Send(b, "LateUpdate");
            foreach (Coroutine co in coroutines.ToList()) if (Alive(co) && co.waiting is WaitForEndOfFrame) Advance(co);
            coroutines.RemoveAll(co => !Alive(co));
            FlushDestroys();
            SceneManagement.SceneManager.LoadPending();
            FlushDestroys();
            Input.was_held.Clear();
            Input.was_held.UnionWith(Input.held);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        public string path { get; internal set; }
    }

    public class SceneManager
    {
        internal class Entry { internal int index; internal string path; internal Action build; }
        internal static readonly List<Entry> scenes = new List<Entry>();
        static Entry active, pending;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return scenes.Count == 0 ? 0 : scenes.Max(s => s.index) + 1; } }

        public static Scene GetActiveScene() { return ToScene(active); }

        static Scene ToScene(Entry e)
        {
            if (e == null) return new Scene { buildIndex = -1, name = "", path = "" };
            return new Scene { buildIndex = e.index, path = e.path, name = e.path.Substring(e.path.LastIndexOf('/') + 1) };
        }

        public static void LoadScene(int sceneBuildIndex) { Request(scenes.FirstOrDefault(s => s.index == sceneBuildIndex), sceneBuildIndex.ToString()); }

        // By path, by name, or by the name after the build list's number ("Niveles/0 - Main" answers "Main" too).
        public static void LoadScene(string sceneName)
        {
            // Unity itself matches only the path or the name; the suffix match is this stub's own.
            Request(scenes.FirstOrDefault(s => s.path == sceneName) ?? scenes.FirstOrDefault(s => ToScene(s).name == sceneName)
                ?? scenes.FirstOrDefault(s => ToScene(s).name.EndsWith(" - " + sceneName)), sceneName);
        }

        static void Request(Entry e, string what)
        {
            if (e == null) Engine.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
            else pending = e;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            Entry e = pending;
            pending = null;
            foreach (GameObject g in Engine.scene_objects.Where(g => g && g.transform.parent == null && !g.keep).ToList()) Engine.DestroyNow(g);
            Engine.coroutines.RemoveAll(c => !c.owner);
            Engine.invokes.RemoveAll(i => !i.owner);
            active = e;
            Build(e.build);
            foreach (Delegate d in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try { ((UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)d)(ToScene(e), LoadSceneMode.Single); }
                catch (Exception x) { Engine.LogError(x.ToString()); }
            }
        }

        // Builds objects with Awake held back until all exist, then wakes them in the order they were made.
        internal static void Build(Action build)
        {
            Engine.holding_awake++;
            try { build(); }
            finally { Engine.holding_awake--; }
            List<Component> list = Engine.held_awake.ToList();
            Engine.held_awake.Clear();
            foreach (Component c in list.Where(c => c is Behaviour b && !b.awoken && !b.destroyed && b.go.activeInHierarchy))
            {
                ((Behaviour)c).awoken = true;
                Engine.Send(c, "Awake");
            }
            foreach (Component c in list) if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed && b.go.activeInHierarchy) Engine.Send(c, "OnEnable");
        }

        internal static void ResetState()
        {
            scenes.Clear();
            active = pending = null;
            sceneLoaded = null;
        }
    }
}
