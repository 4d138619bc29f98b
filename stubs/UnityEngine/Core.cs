// Stand-in for the Unity engine's object model and frame loop: GameObject, Transform, components,
// MonoBehaviour messages, coroutines, Invoke, sphere triggers and rigidbody motion. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        public string name;
        internal bool destroyed;
        public int GetInstanceID() { return id; }

        /// <summary>
        /// In this stub the rotation argument is ignored, and the copy receives every instance
        /// field, private ones included, sharing any reference other than a Material or an object
        /// inside the copied hierarchy; Unity instead applies the rotation, copies only serialized
        /// fields and gives the copy its own lists.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Clone((original as GameObject) ?? (original as Component).gameObject, map);
            Engine.CopyFields(map);
            copy.transform.parent = parent;
            copy.transform.position = position;
            Engine.Refresh(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Destruction here happens at once and sends no OnDestroy, while Unity destroys at the end
        /// of the frame and sends OnDestroy; scripts still get OnDisable through the Refresh before
        /// the object leaves the world list.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = (obj as GameObject) ?? (obj as Component).gameObject;
            if (go.destroyed) return;
            go.activeSelf = false;
            Engine.Refresh(go);
            go.transform.parent = null;
            foreach (var t in go.transform.GetComponentsInChildren<Transform>()) { t.gameObject.destroyed = true; Engine.objects.Remove(t.gameObject); }
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public GameObject gameObject { get { return this; } }
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) mb.Refresh();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentsInChildren<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

        // A child sits at the parent's position plus the parent's scale times its local position.
        public Vector3 position
        {
            // Rotation never enters a position here, whereas in Unity the parent's rotation turns
            // the local offset.
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 s = parent.lossyScale, d = value - parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public IEnumerable<T> GetComponentsInChildren<T>()
        {
            return gameObject.components.OfType<T>().Concat(children.ToList().SelectMany(c => c.GetComponentsInChildren<T>()));
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled { get { return _enabled; } set { _enabled = value; (this as MonoBehaviour)?.Refresh(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;
        internal bool live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }

        // Awake once when first active, then OnEnable / OnDisable as the object's state changes.
        internal void Refresh()
        {
            if (gameObject.activeInHierarchy && !awoken) { awoken = true; Send("Awake"); }
            if (live && !enableSent) { enableSent = true; Send("OnEnable"); }
            else if (!live && enableSent) { enableSent = false; Send("OnDisable"); }
        }

        internal void Send(string message, params object[] args)
        {
            var m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        /// <summary>
        /// On an inactive object the coroutine silently never runs here, where Unity logs an error
        /// instead.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Resume(c);
            return c;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Call { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { Engine.invokes.RemoveAll(c => c.owner == this); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float due;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The frame loop that Unity would run: the host and the tests call Step.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Call> invokes = new List<Call>();
        static int frame;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal class Call { public MonoBehaviour owner; public string method; public float due, repeat; }

        /// <summary>Empties the world, so that a scene can be built again in one process.</summary>
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); invokes.Clear(); touching.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Time.time = 0;
        }

        static IEnumerable<T> All<T>() { return objects.ToList().SelectMany(g => g.components.OfType<T>()).ToList(); }

        internal static void Refresh(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) mb.Refresh();
            foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        public static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (var rb in All<Rigidbody>())
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy) rb.transform.position += rb.velocity * dt;
            Triggers();
            foreach (var mb in All<MonoBehaviour>())
                if (mb.live && !mb.started) { mb.started = true; mb.Send("Start"); }
            foreach (var mb in All<MonoBehaviour>())
                if (mb.live) mb.Send("Update");
            foreach (var c in coroutines.ToList())
                if (Time.time >= c.due && frame >= c.frame) { coroutines.Remove(c); Resume(c); }
            foreach (var call in invokes.ToList())
            {
                if (!invokes.Contains(call) || Time.time < call.due) continue;
                if (call.repeat > 0) call.due += call.repeat; else invokes.Remove(call);
                if (call.owner.gameObject.activeInHierarchy) call.owner.Send(call.method);
            }
            DG.Tweening.DOTween.Step(dt);
        }

        // Runs a coroutine to its next yield; WaitForSeconds waits its time, anything else a frame.
        internal static void Resume(Coroutine c)
        {
            if (!c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext()) return;
            c.due = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
            c.frame = frame + 1;
            coroutines.Add(c);
        }

        // Sphere colliders: a pair of which one is a trigger overlaps when the centres are closer than
        // the radii (times scale) added up.
        static void Triggers()
        {
            // Pairs get trigger messages here even when neither object has a Rigidbody, which
            // Unity requires for at least one of the two.
            var cols = All<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in cols.Where(c => c.isTrigger))
                foreach (var b in cols)
                {
                    if (a == b || (b.isTrigger && b.GetInstanceID() < a.GetInstanceID())) continue;
                    if (Vector3.Distance(a.transform.position, b.transform.position) < a.worldRadius + b.worldRadius) now.Add((a, b));
                }
            foreach (var (a, b) in now)
                Tell(a, b, touching.Contains((a, b)) || touching.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && !now.Contains((b, a))) Tell(a, b, "OnTriggerExit");
            touching = now;
        }

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (mb.live) mb.Send(message, b);
            foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (mb.live) mb.Send(message, a);
        }

        // Copies a hierarchy with its components; references that point into it point into the copy.
        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map)
                for (var t = pair.Key.GetType(); t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (t == typeof(MonoBehaviour) || f.Name == "_parent" || f.Name == "children") continue;
                        var v = f.GetValue(pair.Key);
                        if (v is Material m) v = new Material(m);
                        else if (v is Object o && map.ContainsKey(o)) v = map[o];
                        f.SetValue(pair.Value, v);
                    }
        }
    }
}
