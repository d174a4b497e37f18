/*
 * Destroys its GameObject once accumulated frame time exceeds destroyTime seconds.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

    float destroyCounter = 0;
    public float destroyTime = 3;

    void Update() {
        destroyCounter += Time.deltaTime;
        if (destroyCounter > destroyTime) {
            Destroy(gameObject);
        }
    }
}
