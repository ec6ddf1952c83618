// Stands in for UnityEngine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour (with coroutines), Transform and RectTransform.
//
// No scene or prefab is loaded. What one would have held is made blank on first use:
//  1. AddComponent of a MonoBehaviour: every public instance field whose type is a
//     UnityEngine.Object type and is null gets a new blank object named after the field:
//     a GameObject field gets a child GameObject of that name; a Component field (Text, Image,
//     Camera, Button, CanvasScaler, a game listener...) gets such a child carrying that
//     component (Transform/RectTransform: the child's transform); a Sprite field gets a blank
//     Sprite of that name. Lists, arrays and other fields stay as they are.
//  2. GetComponent<T>() adds a T the object lacks (a Renderer asked for is a SpriteRenderer).
//  3. Transform.Find(path) makes each missing child on the path, named as asked.
//  4. Transform.GetChild(i) makes the missing children up to i, each named by its index.
// Every GameObject's transform is a RectTransform, as on a UI object.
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

        public virtual string name { get => _name; set => _name = value; }

        static bool Dead(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) =>
            Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>A deep copy of the object's GameObject tree; component fields are copied shallowly,
        /// except references to objects inside the copied tree, which point at their copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = root.CloneTree(map);
            copy.name = root.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (Dead(obj)) return;
            if (obj is GameObject go) { go.transform.SetParent(null, false); go.Kill(); }
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else obj.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
            live.Add(this);
        }

        /// <summary>The live objects without a parent, in creation order (the player searches from these).</summary>
        public static List<GameObject> roots => live.Where(g => g.transform.parent is null).ToList();

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
            var c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour) FillBlankFields(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault() ?? AddComponent<T>();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        void FillBlankFields(Component owner)
        {
            foreach (var f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(owner) != null) continue;
                Object blank;
                if (f.FieldType == typeof(Sprite)) blank = new Sprite(f.Name);
                else
                {
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(transform, false);
                    if (f.FieldType == typeof(GameObject)) blank = child;
                    else if (typeof(Transform).IsAssignableFrom(f.FieldType)) blank = child.transform;
                    else blank = child.AddComponent(f.FieldType);
                }
                f.SetValue(owner, blank);
            }
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            transform.CopyTo(copy.transform);
            foreach (var c in components.Skip(1))
            {
                var cc = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(cc, f.GetValue(c));
                map[c] = cc;
            }
            foreach (var child in transform.children)
                child.gameObject.CloneTree(map).transform.SetParent(copy.transform, false);
            return copy;
        }

        internal void Kill()
        {
            destroyed = true;
            live.Remove(this);
            foreach (var c in components) c.destroyed = true;
            foreach (var child in transform.children) child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        sealed class Routine { public MonoBehaviour owner; public IEnumerator body; public float resumeAt; }
        static readonly List<Routine> routines = new List<Routine>();

        /// <summary>Runs the named IEnumerator method of this object as a coroutine: up to its first
        /// yield now, then a step a frame (StepCoroutines), waiting out WaitForSeconds by Time.time.</summary>
        public void StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var r = new Routine { owner = this, body = (IEnumerator)m.Invoke(this, new[] { value }) };
            if (Step(r)) routines.Add(r);
        }

        /// <summary>The player's per-frame step of every running coroutine whose object is alive and active.</summary>
        public static void StepCoroutines()
        {
            foreach (var r in routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (Time.time < r.resumeAt) continue;
                bool more = false;
                try { more = Step(r); }
                finally { if (!more) routines.Remove(r); }
            }
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.resumeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            return true;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        Vector3 lossyScale => parent is null ? localScale : Scale(parent.lossyScale, localScale);
        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent is null) { localPosition = value; return; }
                Vector3 d = value - parent.position, s = parent.lossyScale;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next is null) { next = new GameObject(part).transform; next.SetParent(t, false); }
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index)
        {
            while (children.Count <= index) new GameObject(children.Count.ToString()).transform.SetParent(this, false);
            return children[index];
        }

        internal virtual void CopyTo(Transform t)
        {
            t.localPosition = localPosition;
            t.localScale = localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        internal override void CopyTo(Transform t)
        {
            base.CopyTo(t);
            ((RectTransform)t).sizeDelta = sizeDelta;
            ((RectTransform)t).pivot = pivot;
        }
    }
}
