/*
 * Two-tile piece whose Rotate turns both tiles and the piece by -90 degrees and switches
 * orientation between WIDE and TALL.
 */
using UnityEngine;

public class TilePlacer_Double : TilePlacer
{
    public enum ORIENTATION { TALL, WIDE };

    public Tile tile1, tile2;
    public ORIENTATION orientation = ORIENTATION.WIDE;

    public override void Rotate(bool immediate)
    {
        tile1.Rotate();
        tile2.Rotate();

        // tile1 and tile2 swap only on the WIDE to TALL step, so two calls leave them swapped and
        // four calls swap them back.
        if (orientation == ORIENTATION.TALL)
        {
            orientation = ORIENTATION.WIDE;
        }
        else
        {
            orientation = ORIENTATION.TALL;
            Tile dummy = tile1;
            tile1 = tile2;
            tile2 = dummy;
        }

        smoothTransition.SetRotation(smoothTransition.GetRotation() - 90, immediate);
    }
}
