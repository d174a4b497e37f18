// Stand-in for the Unity engine's camera, box colliders and raycasts: just enough for the game's scripts to run here.
using System;
using System.Linq;

namespace UnityEngine;

// Orthographic, looking along +z; screen (0,0) is bottom-left, screen right = world +x, up = +y.
public class Camera : Behaviour {
    public float orthographicSize = 5;

    public static Camera main => GameObject.Live().SelectMany(g => g.comps.OfType<Camera>()).FirstOrDefault(c => !c.dead && c.enabled);

    public Ray ScreenPointToRay(Vector3 pos) {
        float h = orthographicSize, w = h * Screen.width / Screen.height;
        var off = new Vector3((pos.x / Screen.width * 2 - 1) * w, (pos.y / Screen.height * 2 - 1) * h);
        return new Ray(transform.position + transform.rotation * off, Vector3.forward);
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
        var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float h = orthographicSize, w = h * Screen.width / Screen.height;
        return new((l.x / w + 1) / 2 * Screen.width, (l.y / h + 1) / 2 * Screen.height, l.z);
    }
}

public class Collider : Component { }
public class BoxCollider : Collider { public Vector3 size = Vector3.one, center; }
public struct RaycastHit { public Collider collider; public float distance; }

public static class Physics {
    // The nearest BoxCollider of a live, active object, ahead of the ray's origin.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
        hitInfo = default;
        bool found = false;
        foreach (var b in GameObject.Live().SelectMany(g => g.comps.OfType<BoxCollider>()))
            if (!b.dead && Hit(b, ray, out var d) && d <= maxDistance && (!found || d < hitInfo.distance))
                (found, hitInfo) = (true, new RaycastHit { collider = b, distance = d });
        return found;
    }

    // Slab test in the box's local space, where the ray parameter is the same as in world space.
    static bool Hit(BoxCollider b, Ray r, out float d) {
        var t = b.transform;
        Vector3 o = t.InverseTransformPoint(r.origin), v = t.InverseTransformPoint(r.origin + r.direction) - o;
        o -= b.center;
        float[] O = { o.x, o.y, o.z }, V = { v.x, v.y, v.z }, H = { b.size.x / 2, b.size.y / 2, b.size.z / 2 };
        double lo = double.NegativeInfinity, hi = double.PositiveInfinity;
        d = 0;
        for (int i = 0; i < 3; i++) {
            double h = Math.Abs(H[i]), a = (-h - O[i]) / V[i], c = (h - O[i]) / V[i];
            if (Math.Abs(V[i]) < 1e-9) { if (Math.Abs(O[i]) > h) return false; continue; }
            (lo, hi) = (Math.Max(lo, Math.Min(a, c)), Math.Min(hi, Math.Max(a, c)));
        }
        d = (float)lo;
        return lo <= hi && lo >= 0;
    }
}
