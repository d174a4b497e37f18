using UnityEngine;

/// <summary>
/// Eases a piece toward the position, height, scale and rotation that it is given. Immediate sets
/// the transform at once.
/// </summary>
public class SmoothTransition : MonoBehaviour {

    /// <summary>
    /// Each 1/20 s halves what is left of a move.
    /// </summary>
    private float speed = 20;
    private Vector2 targetPosition;
    private float targetHeight;
    private float targetScale = 1;
    private float targetRotation;
    private float rotation;

    /// <summary>
    /// The transform's present pose becomes the target, so the piece rests where it was spawned.
    /// </summary>
    public void Initialize() {
        targetPosition = transform.position;
        targetHeight = transform.position.z;
        targetScale = transform.localScale.x;
        targetRotation = transform.rotation.eulerAngles.z;
        rotation = targetRotation;
    }

    public void SetPosition(Vector3 position, bool immediate) {
        targetPosition = position;
        if (immediate) {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
    }

    public void SetHeight(float height, bool immediate) {
        targetHeight = height;
        if (immediate) {
            transform.position = new Vector3(transform.position.x, transform.position.y, height);
        }
    }

    public void SetScale(float scale, bool immediate) {
        targetScale = scale;
        if (immediate) {
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    /// <summary>
    /// Degrees about z. The target is kept as given, not wrapped, so turns add up and ease the
    /// short way.
    /// </summary>
    public void SetRotation(float degrees, bool immediate) {
        targetRotation = degrees;
        if (immediate) {
            rotation = degrees;
            transform.rotation = Quaternion.Euler(0, 0, degrees);
        }
    }

    public float GetRotation() {
        return targetRotation;
    }

    void Update() {
        float t = 1 - Mathf.Pow(0.5f, Time.deltaTime * speed);
        Vector3 position = transform.position;
        transform.position = new Vector3(Ease(position.x, targetPosition.x, t), Ease(position.y, targetPosition.y, t), Ease(position.z, targetHeight, t));
        float scale = Ease(transform.localScale.x, targetScale, t);
        transform.localScale = new Vector3(scale, scale, scale);
        rotation = Ease(rotation, targetRotation, t);
        transform.rotation = Quaternion.Euler(0, 0, rotation);
    }

    private static float Ease(float from, float to, float t) {
        float value = Mathf.Lerp(from, to, t);
        return Mathf.Abs(to - value) < 0.001f ? to : value;
    }
}
