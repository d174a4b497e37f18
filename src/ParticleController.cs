using UnityEngine;

/// <summary>
/// Fireworks where a ball drops into its hole. The prefab carries DestroyAfterTime, so each burst
/// removes itself.
/// </summary>
public class ParticleController : MonoBehaviour {

    public static ParticleController instance;
    public GameObject fireworks;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// intensity is the track's length over 10, so a longer track makes a bigger burst.
    /// </summary>
    public static void SpawnFireworks(float x, float y, float intensity) {
        GameObject burst = Instantiate(instance.fireworks, new Vector3(x, y, 0), Quaternion.identity);
        burst.transform.localScale = new Vector3(intensity, intensity, intensity);
    }
}
