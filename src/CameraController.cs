/*
 * Sizes the orthographic camera so half the screen width spans 2.9 units, with a half-height of at
 * least 4.75; for example, 1080x1920 gives about 5.16.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    private Vector3 initialPosition;

    // Use this for initialization
    void Start() {
        initialPosition = transform.position;

        float ortho = 2.9f / Screen.width * Screen.height;

        if (ortho < 4.75f) {
            ortho = 4.75f;
        }

        Camera.main.orthographicSize = ortho;
    }
}
