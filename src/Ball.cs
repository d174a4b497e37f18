/*
 * Moves a ball along waypoints toward a hole, slowing as the remaining path shrinks, then fires
 * effects and raises the score multiplier on arrival. Initialize must run before Roll, since it
 * creates the queue and records the tee position that Reset returns to. State goes from TEE to
 * ROLL in Roll and from ROLL to PIN when the queue empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour {
    public STATE state;

    public GameController gameController;

    private float maxDistance = 10;
    private float speedAtMaxDistance = 0.075f;
    private float speedAtHole = 0.02f;

    private Vector3 initialPosition;

    private Queue<Vector3> waypoints;
    private Vector3 nextWaypoint;

    private float totalDistanceToHole;
    private float distanceTraveled;

    public AudioSource confetti;
    public AudioSource yay;

    public enum STATE {
        TEE,
        ROLL,
        PIN
    }

    public void Initialize() {
        waypoints = new Queue<Vector3>();
        initialPosition = transform.position;
    }

    public void Reset() {
        if (transform.position != initialPosition) {
            transform.position = initialPosition;
            state = STATE.TEE;

            totalDistanceToHole = 0;
            distanceTraveled = 0;
            GetComponent<Renderer>().enabled = true;
        }
    }

    public void Roll(List<Vector3> _waypoints) {
        gameObject.SetActive(true);
        // Prepending the current position makes GetLength measure from the ball itself, and the
        // first NextWaypoint dequeues that point. This changes the caller's list.
        _waypoints.Insert(0, transform.position);

        waypoints.Clear();

        foreach (Vector3 v in _waypoints) {
            waypoints.Enqueue(v);
        }

        this.totalDistanceToHole = GetLength(_waypoints);

        NextWaypoint();

        state = STATE.ROLL;
    }

    void Update() {
        float dt = Time.deltaTime * 60;

        if (state == STATE.ROLL) {
            float d = totalDistanceToHole - distanceTraveled;

            // Speed grows linearly with remaining distance d: at d=10 it is 0.075, at d=5 it is
            // 0.0475, and at d=0 it is 0.02 per frame at 60 fps. dt scales it by frame time, and
            // the result is capped at 0.06.
            float a = ((speedAtMaxDistance - speedAtHole) / maxDistance) * d + speedAtHole;
            a *= dt;

            if (a > 0.06f) {
                a = 0.06f;
            }

            // If the step would overshoot, the ball snaps to the waypoint and counts only the real
            // gap. An empty queue then means arrival.
            if (Vector3.Distance(nextWaypoint, transform.position) < a) {
                distanceTraveled += Vector3.Distance(nextWaypoint, transform.position);

                transform.position = nextWaypoint;
                if (!NextWaypoint()) {
                    state = STATE.PIN;
                    // Effects scale with path length over maxDistance. For example, a 5-unit path
                    // gives 0.5 and a confetti volume of 1.0.
                    ParticleController.SpawnFireworks(transform.position.x, transform.position.y, totalDistanceToHole / maxDistance);
                    confetti.volume = 0.5f + totalDistanceToHole / maxDistance;
                    if (!MusicController.IsSoundMuted()) {
                        confetti.Play();
                        yay.PlayDelayed(0.5f);
                    }
                    gameController.IncrementScoreMultiplier();
                    GetComponent<Renderer>().enabled = false;
                }
            }

            if (state == STATE.ROLL) {
                Vector3 v = nextWaypoint - transform.position;

                // The offset of z from 0.85, divided by 75, is added to the step length, so a
                // higher z moves the ball faster.
                float z = transform.position.z - 0.85f;

                v.Normalize();
                v *= a + z / 75;

                transform.position += v;
                distanceTraveled += v.magnitude;
                gameController.HighlightBoard(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
            }
        }
    }

    private bool NextWaypoint() {
        if (waypoints.Count > 0) {
            nextWaypoint = waypoints.Dequeue();
            return true;
        } else{
            return false;
        }
    }

    /// <summary>
    /// Sums the lengths of consecutive segments. A list with fewer than two points gives 0.
    /// </summary>
    public float GetLength(List<Vector3> waypoints) {
        float result = 0;
        for (int i = 1; i < waypoints.Count; i++) {
            result += Vector3.Distance(waypoints[i - 1], waypoints[i]);
        }
        return result;
    }
}
