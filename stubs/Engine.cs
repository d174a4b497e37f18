// Stand-in for the Unity engine's objects, components, transforms and coroutines: just enough for the game's scripts to run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

// Only marks the need; AddComponent does not add the component (the scene builder does).
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

/// <summary>
/// This Object has no == overload, so a destroyed object never compares equal to null here, unlike
/// Unity, where it does once destroyed.
/// </summary>
public class Object {
    internal bool dead;
    public virtual string name { get; set; } = "";

    public static T Instantiate<T>(T original) where T : Object { var t = Go(original).transform; return Instantiate(original, t.position, t.rotation); }

    // Clones the hierarchy, copies what Unity would serialize (remapping references into it), then wakes the clone.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
        var map = new Dictionary<Object, Object>();
        var root = CloneTree(Go(original), null, map);
        root.name += "(Clone)";
        foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
        root.transform.position = position;
        root.transform.rotation = rotation;
        root.AwakeTree();
        return (T)map[original];
    }

    // A GameObject (and what is then under it) stops getting messages now and goes at the end of the frame.
    public static void Destroy(Object obj) {
        // Destroying a Transform is silently ignored in this stub, whereas Unity logs an error for
        // it.
        if (obj == null || obj.dead || obj is Transform) return;
        obj.dead = true;
        Host.doomed.Add(obj);
    }

    public static void DontDestroyOnLoad(Object target) => Go(target).Root().kept = true;
    public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();
    public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();
    static IEnumerable<Object> Find(Type type) =>
        GameObject.Live().SelectMany(g => g.comps.Where(c => !c.dead).Prepend<Object>(g)).Where(type.IsInstanceOfType);
    static GameObject Go(Object o) => o as GameObject ?? ((Component)o).gameObject;

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
        var go = new GameObject(src.name) { active = src.active };
        var st = src.transform;
        if (st.GetType() != typeof(Transform)) go.SetTransform((Transform)Activator.CreateInstance(st.GetType()));
        var t = go.transform;
        map[src] = go; map[st] = t;
        (t.lp, t.lr, t.ls) = (st.lp, st.lr, st.ls);
        if (parent != null) { t.p = parent; parent.kids.Add(t); }
        foreach (var c in src.comps.Skip(1).Where(c => !c.dead)) go.Attach((Component)(map[c] = (Component)Activator.CreateInstance(c.GetType())));
        foreach (var k in st.kids) CloneTree(k.gameObject, t, map);
        return go;
    }

    static readonly object None = new();

    // Public or [SerializeField] instance fields, not readonly or [NonSerialized], declared below Component (or in a plain class).
    static IEnumerable<FieldInfo> Fields(Type type) {
        for (var k = type; k != typeof(Component) && k != typeof(object); k = k.BaseType)
            foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
        foreach (var f in Fields(from.GetType())) { var v = Copy(f.GetValue(from), map); if (v != None) f.SetValue(to, v); }
    }

    static object Copy(object v, Dictionary<Object, Object> map) {
        if (v == null || v is string || v.GetType().IsValueType) return v;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var t = v.GetType();
        if (v is IList l && (t.IsArray ? t.GetArrayRank() == 1 : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) {
            var n = t.IsArray ? Array.CreateInstance(t.GetElementType(), l.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < l.Count; i++) {
                var e = Copy(l[i], map);
                if (e == None) e = null;
                if (t.IsArray) n[i] = e; else n.Add(e);
            }
            return n;
        }
        if (!t.IsArray && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true) {
            var n = Activator.CreateInstance(t, true);
            CopyFields(v, n, map);
            return n;
        }
        return None;
    }
}

public class GameObject : Object {
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> comps = new();
    internal bool active = true, kept;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) { this.name = name; all.Add(this); Attach(new Transform()); }

    public Transform transform => (Transform)comps[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.p == null || transform.p.gameObject.activeInHierarchy);
    /// <summary>
    /// No OnEnable or OnDisable is sent on activation or deactivation, unlike Unity; turning an
    /// object on only wakes behaviours that have not been awoken yet.
    /// </summary>
    public void SetActive(bool value) { active = value; if (activeInHierarchy) AwakeTree(); }

    public T GetComponent<T>() {
        foreach (var c in comps) if (!c.dead && c is T t) return t;
        return default;
    }

    public T AddComponent<T>() where T : Component, new() {
        var c = new T();
        if (c is Transform t) { SetTransform(t); return c; }
        Attach(c);
        if (c is MonoBehaviour b && activeInHierarchy) b.Wake();
        return c;
    }

    internal void Attach(Component c) { c.go = this; comps.Add(c); }

    // A new transform (RectTransform) takes over the old one's pose, parent and children.
    internal void SetTransform(Transform t) {
        var o = transform;
        (t.go, t.lp, t.lr, t.ls, t.p, t.kids) = (this, o.lp, o.lr, o.ls, o.p, o.kids);
        foreach (var k in t.kids) k.p = t;
        if (t.p != null) t.p.kids[t.p.kids.IndexOf(o)] = t;
        comps[0] = t;
    }

    internal IEnumerable<GameObject> Tree() => transform.kids.ToList().SelectMany(k => k.gameObject.Tree()).Prepend(this);
    internal GameObject Root() { var t = transform; while (t.p != null) t = t.p; return t.gameObject; }
    internal bool Doomed => dead || transform.p != null && transform.p.gameObject.Doomed;
    internal static List<GameObject> Live() => all.Where(g => !g.Doomed && g.activeInHierarchy).ToList();

    internal void AwakeTree() {
        foreach (var g in Tree().ToList())
            if (!g.Doomed && g.activeInHierarchy)
                foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) if (!b.dead) b.Wake();
    }
}

public class Component : Object {
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour {
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) {
        var c = new Coroutine { owner = this, e = routine };
        if (c.Step()) Host.coroutines.Add(c);
        return c;
    }

    internal void Wake() { if (!awoken) { awoken = true; Host.Send(this, "Awake"); } }
}

public class Coroutine {
    internal MonoBehaviour owner;
    internal IEnumerator e;
    double wake;
    int frame;

    // Runs to the next yield; false once finished or failed.
    internal bool Step() {
        try { if (!e.MoveNext()) return false; } catch (Exception x) { Host.Log(x); return false; }
        frame = Time.frameCount;
        // Any yield other than WaitForSeconds, including a yielded coroutine, resumes on the next
        // frame in this stub, whereas Unity waits for a yielded coroutine to finish first.
        wake = e.Current is WaitForSeconds w ? Time.t + w.seconds : 0;
        return true;
    }

    internal bool Due => wake > 0 ? Time.t + 1e-6 >= wake : Time.frameCount > frame;
}

public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

// Rotations are about z only. world = parentWorld ∘ (translate lp · rotate lr · scale ls).
public class Transform : Component {
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr;
    internal Transform p;
    internal List<Transform> kids = new();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
    public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
    public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);

    // Keeps the world position, rotation and scale.
    public Transform parent {
        get => p;
        set {
            if (value == p) return;
            var (pos, rot, sc) = (position, rotation, lossyScale);
            p?.kids.Remove(this);
            p = value;
            p?.kids.Add(this);
            (position, rotation) = (pos, rot);
            ls = p == null ? sc : Div(sc, p.lossyScale);
        }
    }

    public Vector3 TransformPoint(Vector3 position) {
        var v = lp + lr * Vector3.Scale(ls, position);
        return p == null ? v : p.TransformPoint(v);
    }

    public Vector3 InverseTransformPoint(Vector3 position) =>
        Div(Quaternion.Inverse(lr) * ((p == null ? position : p.InverseTransformPoint(position)) - lp), ls);

    static Vector3 Div(Vector3 a, Vector3 b) => new(a.x / b.x, a.y / b.y, a.z / b.z);
}

public class RectTransform : Transform { public Vector2 offsetMax; }
