/*
 * Swings the object's z between -0.25 and 0.25 as a sine of elapsed time.
 */
using UnityEngine;

public class Bobbing : MonoBehaviour {

    private float time;

    void Update() {
        time += Time.deltaTime;
        float z = Mathf.Sin(time) / 4;
        transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }
}
