// Stand-in for the Unity engine's SceneManager: scenes are build actions the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager {
    static readonly Dictionary<string, Action> scenes = new();
    static string pending;

    public static void Register(string name, Action build) => scenes[name] = build;

    public static void LoadScene(string name) {
        if (!scenes.ContainsKey(name)) throw new ArgumentException("Unknown scene: " + name);
        pending = name;
    }

    // At the start of the next frame: drop everything not kept by DontDestroyOnLoad, then build the scene.
    internal static void LoadPending() {
        if (pending == null) return;
        var build = scenes[pending];
        pending = null;
        foreach (var g in GameObject.all) if (!g.Root().kept) g.dead = true;
        GameObject.all.RemoveAll(g => g.dead);
        build();
    }
}
