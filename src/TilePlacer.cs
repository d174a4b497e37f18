/*
 * Lets the player press, drag, drop and tap a tile piece, while the game controller's state is
 * USER. A press sets touched only if a physics raycast from the pointer hits this object first,
 * and it enlarges the piece. Moving the pointer more than 0.1 units switches to dragging, which
 * follows the pointer and asks the controller to light up cells. On release a drag hands the piece
 * to gameController.Drop, and a tap without drag plays the rotate sound and calls the virtual
 * Rotate that subclasses fill in.
 */
using UnityEngine;

[RequireComponent(typeof(SmoothTransition))]
public class TilePlacer : MonoBehaviour
{

    /// <summary>
    /// Resting scale; a touched piece is scaled to 1 and goes back to this value on release.
    /// </summary>
    public static float REST_SCALE = 0.7f;
    /// <summary>
    /// Also the z of the plane that GetWorldTouchPosition projects the pointer onto, so changing it
    /// moves the drag plane too.
    /// </summary>
    public static float REST_HEIGHT = -1;
    public static float DRAG_HEIGHT = -1;

    public GameController gameController;
    /// <summary>
    /// Return point after a failed drop; TutorialController sets it to the spawn position.
    /// </summary>
    public Vector3 initialPosition;
    public bool dragging;
    public bool touched;
    /// <summary>
    /// Offset from the press point to the piece's position, so the piece keeps the same grab point
    /// under the pointer while dragging instead of jumping to centre on it.
    /// </summary>
    public Vector3 touchOffset;
    public Vector3 touchDownPosition;
    public Vector3 touchPosition;
    public SmoothTransition smoothTransition;
    public AudioSource rotate;

    /// <summary>
    /// Does nothing in the base class; TilePlacer_Single and TilePlacer_Double override it, and
    /// OnMouseUp calls it with false on a tap.
    /// </summary>
    public virtual void Rotate(bool immediate) { }

    /// <summary>
    /// Passes true as the second argument, the same flag the subclasses forward from Rotate's
    /// immediate parameter.
    /// </summary>
    public void Initialize()
    {
        smoothTransition.SetHeight(REST_HEIGHT, true);
        smoothTransition.SetScale(REST_SCALE, true);
        smoothTransition.Initialize();
    }

    void Drop()
    {
        //try to place it there
        //if the placement fails, move it back to its starting position
        if (!gameController.Drop(this))
        {
            // Passes false, unlike Initialize, to send a rejected piece back to initialPosition at
            // rest height.
            smoothTransition.SetPosition(initialPosition, false);
            smoothTransition.SetHeight(REST_HEIGHT, false);
        }
    }


    void OnMouseDown()
    {
        // Input is ignored outside the USER state, so no touch, drag or rotation starts while
        // other states are active.
        if (gameController.state == GameController.STATE.USER)
        {
            touchDownPosition = GetWorldTouchPosition();
            touchDownPosition.z = 0;
            touchPosition = touchDownPosition;

            // z is zeroed on both the press point and the offset, so the offset only shifts x and
            // y.
            touchOffset = transform.position - touchDownPosition;
            touchOffset.z = 0;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            bool raycast;
            RaycastHit rayHit;
            float distance = float.MaxValue;

            // Rechecks the hit so that touched is set only when this object is the nearest
            // collider under the pointer; otherwise release neither rotates nor rescales up.
            raycast = Physics.Raycast(ray, out rayHit, distance);
            if (raycast)
            {
                if (rayHit.collider.gameObject == this.gameObject)
                {
                    touched = true;
                    UIController.CloseMenu();
                    smoothTransition.SetScale(1, false);
                }
            }
        }
    }

    void OnMouseUp()
    {
        if (gameController.state == GameController.STATE.USER)
        {
            if (dragging)
            {
                Drop();
            }
            else if (touched)
            {
                PlayRotate();
                Rotate(false);
            }
            // Both flags are cleared on every release in USER so the next press starts fresh.
            dragging = false;
            touched = false;
            smoothTransition.SetScale(REST_SCALE, false);
        }
    }

    void OnMouseDrag()
    {
        if (gameController.state == GameController.STATE.USER)
        {
            touchPosition = GetWorldTouchPosition();

            // Converting to Vector2 drops z, so only x and y count; once over 0.1 units dragging
            // stays true until release, even if the pointer moves back.
            if (Vector2.Distance(touchPosition, touchDownPosition) > 0.1f)
            {
                dragging = true;
                smoothTransition.SetHeight(DRAG_HEIGHT, false);
            }
            if (dragging)
            {
                smoothTransition.SetPosition(touchPosition + touchOffset, true);


                // Runs on every drag event, so the lit cells follow the piece as it moves.
                gameController.IlluminateTiles(this);
            }
        }
    }

    //converts the current mouse position into world space
    Vector3 GetWorldTouchPosition()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane p = new Plane(Vector3.forward, new Vector3(0, 0, REST_HEIGHT));
        float distance = 0;
        // The hit distance along the ray is then turned into the world point on that plane.
        p.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    public void PlayRotate()
    {
        // The rotate clip plays only when MusicController reports sound as not muted.
        if (!MusicController.IsSoundMuted())
        {
            rotate.Play();
        }
    }
}
