/*
 * Single-tile piece: each Rotate turns the tile and the piece by -90 degrees.
 */
using UnityEngine;

public class TilePlacer_Single : TilePlacer
{
    public Tile tile1;

    public override void Rotate(bool immediate)
    {
        tile1.Rotate();

        smoothTransition.SetRotation(smoothTransition.GetRotation() - 90, immediate);
    }
}
