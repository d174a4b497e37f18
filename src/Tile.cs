using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track tile, or the hole tile (start) that a ball rolls into. Its tracks turn with it, a quarter
/// clockwise at a time.
/// </summary>
public class Tile : MonoBehaviour {

    public bool start;
    public Path.DIRECTION exitDirection;
    public List<Path> paths;
    public AudioSource ding;
    /// <summary>
    /// Names the prefab the tile came from: its index in GameController.prefab_tiles, or -1 for the
    /// hole tile. GameLoader saves it with turn, the tracks' quarter turns from the prefab.
    /// </summary>
    public int kind;
    public int turn;

    public bool highlighted;
    public bool flagForDelete;
    public bool destroyed;
    public bool destroyedFinal;

    private float destroyTime = 0.3f;
    private float destroyCounter;

    /// <summary>
    /// Unit steps toward each side, indexed by Path.DIRECTION.
    /// </summary>
    private static Vector3[] sides = { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(-1, 0, 0) };

    /// <summary>
    /// Turns the picture and the tracks. A tile inside a piece turns with Rotate alone, because the
    /// piece turns the picture.
    /// </summary>
    public void RotateInitial() {
        transform.rotation = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z - 90);
        Rotate();
    }

    public void Rotate() {
        foreach (Path path in paths) {
            path.side1 = Turn(path.side1);
            path.side2 = Turn(path.side2);
        }
        exitDirection = Turn(exitDirection);
        turn = (turn + 1) % 4;
    }

    private static Path.DIRECTION Turn(Path.DIRECTION direction) {
        return (Path.DIRECTION)(((int)direction + 1) % 4);
    }

    /// <summary>
    /// A hole tile connects on its exit side only.
    /// </summary>
    public bool HasConnection(Path.DIRECTION side) {
        if (start) {
            return side == exitDirection;
        }
        foreach (Path path in paths) {
            if (path.side1 == side || path.side2 == side) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The other end of the track that starts at entrySide; entrySide itself when no track does.
    /// </summary>
    public Path.DIRECTION GetExitDirection(Path.DIRECTION entrySide) {
        foreach (Path path in paths) {
            if (path.side1 == entrySide) {
                return path.side2;
            }
            if (path.side2 == entrySide) {
                return path.side1;
            }
        }
        return entrySide;
    }

    /// <summary>
    /// The track that leaves through exitSide, from its other end to that side, at the ball's
    /// height. A curve bends through a point near the corner that it goes round.
    /// </summary>
    public List<Vector3> GetWaypoints(Path.DIRECTION exitSide) {
        Vector3 centre = new Vector3(transform.position.x, transform.position.y, 0.85f);
        Vector3 entry = sides[(int)GetExitDirection(exitSide)];
        Vector3 exit = sides[(int)exitSide];
        return new List<Vector3> { centre + entry * 0.45f, centre + (entry + exit) * 0.15f, centre + exit * 0.45f };
    }

    public void Highlight() {
        highlighted = true;
    }

    /// <summary>
    /// n runs -1, 0, 1 … along a scoring pass, so each tile rings a little higher.
    /// </summary>
    public void Ding(int n) {
        if (!MusicController.IsSoundMuted()) {
            ding.pitch = 1 + (n + 1) * 0.1f;
            ding.Play();
        }
    }

    /// <summary>
    /// Starts the clearing animation; GameController removes the tile once destroyedFinal is set.
    /// </summary>
    public void Destroy() {
        destroyed = true;
    }

    void Update() {
        if (destroyed && !destroyedFinal) {
            destroyCounter += Time.deltaTime;
            float scale = Mathf.Max(0, 1 - destroyCounter / destroyTime);
            transform.localScale = new Vector3(scale, scale, 1);
            if (destroyCounter >= destroyTime) {
                destroyedFinal = true;
            }
        }
    }
}
