// Stand-in for the Unity engine's player loop, time, input, screen and logging: just enough for the game's scripts to run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Time {
    internal static double t;
    public static float deltaTime { get; internal set; }
    public static float timeScale { get; set; } = 1;
    public static float time => (float)t;
    /// <summary>
    /// Fixed at 0.02 and read-only in this stub, whereas Unity lets scripts set it.
    /// </summary>
    public static float fixedDeltaTime => 0.02f;
    public static int frameCount { get; internal set; }
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Screen {
    public static int width { get; private set; } = 1080;
    public static int height { get; private set; } = 1920;
    /// <summary>
    /// The new size takes effect at once here, whereas Unity applies a resolution change at the end
    /// of the frame.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height) = (width, height);
}

public static class Input {
    public static Vector3 mousePosition { get; internal set; }
}

// What the program playing the engine's part calls: Frame() once per 1/60 s of game time, plus mouse and pause events.
public static class Host {
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Object> doomed = new();
    internal static bool down;
    static readonly List<bool> clicks = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    static GameObject held;
    static double fixedTime;

    public static void MoveMouse(Vector2 screenPoint) => Input.mousePosition = screenPoint;
    public static void PressMouse() => clicks.Add(true);
    public static void ReleaseMouse() => clicks.Add(false);
    public static void Pause(bool paused) { foreach (var b in Behaviours()) Send(b, "OnApplicationPause", paused); }

    public static void Frame() {
        SceneManagement.SceneManager.LoadPending();
        Time.frameCount++;
        Time.t += Time.deltaTime = Time.timeScale / 60f;
        StartAll();
        for (fixedTime += Time.deltaTime; fixedTime >= 0.02 - 1e-9; fixedTime -= 0.02) {
            var dt = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            foreach (var b in Behaviours()) if (b.started && Alive(b)) Send(b, "FixedUpdate");
            Time.deltaTime = dt;
        }
        Mouse();
        StartAll();
        // No LateUpdate or OnDestroy is ever sent in this stub, although Unity sends both.
        foreach (var b in Behaviours()) if (b.started && Alive(b)) Send(b, "Update");
        foreach (var c in coroutines.ToList())
            if (!Alive(c.owner, false) || (c.Due && !c.Step())) coroutines.Remove(c);
        var gone = doomed.ToList();
        doomed.Clear();
        foreach (var o in gone)
            if (o is Component c) c.go.comps.Remove(c);
            else {
                var t = ((GameObject)o).transform;
                foreach (var g in t.gameObject.Tree()) g.dead = true;
                t.p?.kids.Remove(t);
                t.p = null;
            }
        GameObject.all.RemoveAll(g => g.dead);
    }

    static void StartAll() {
        for (List<MonoBehaviour> l; (l = Behaviours().Where(b => !b.started).ToList()).Count > 0;)
            foreach (var b in l) if (Alive(b) && !b.started) { b.Wake(); b.started = true; Send(b, "Start"); }
    }

    // A press raycasts for the object to send OnMouseDown; it then gets OnMouseDrag each frame, and OnMouseUp on release.
    static void Mouse() {
        var events = clicks.ToList();
        clicks.Clear();
        if (events.Count == 0 && down && held != null) SendAll(held, "OnMouseDrag");
        foreach (var press in events) {
            if (press) {
                (down, held) = (true, null);
                var cam = Camera.main;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit, float.PositiveInfinity))
                    SendAll(held = hit.collider.gameObject, "OnMouseDown");
            } else {
                down = false;
                if (held != null) SendAll(held, "OnMouseUp");
                held = null;
            }
        }
    }

    static void SendAll(GameObject g, string message) {
        if (g.Doomed || !g.activeInHierarchy) return;
        foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) if (b.started && Alive(b)) Send(b, message);
    }

    static bool Alive(MonoBehaviour b, bool needEnabled = true) =>
        !b.dead && !b.go.Doomed && b.go.activeInHierarchy && (b.enabled || !needEnabled);

    static List<MonoBehaviour> Behaviours() =>
        GameObject.Live().SelectMany(g => g.comps.OfType<MonoBehaviour>()).Where(b => Alive(b)).ToList();

    // Calls a message method (private or public, on the script's class or a base) and logs what it throws, as Unity does.
    internal static void Send(MonoBehaviour b, string message, params object[] args) {
        var key = (b.GetType(), message);
        if (!methods.TryGetValue(key, out var mi)) {
            for (var t = key.Item1; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
            methods[key] = mi;
        }
        try { mi?.Invoke(b, args); } catch (Exception e) { Log(e); }
    }

    internal static void Log(Exception e) {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        // Only the exception's type and message are printed, with no stack trace, unlike Unity's
        // console.
        Console.WriteLine($"Exception: {e.GetType().Name}: {e.Message}");
    }
}
