using UnityEngine;

/// <summary>
/// One cell of the board. While lit it shows which tile would land on it, turned as it was when lit:
/// the preview of a dragged piece, or the tutorial's hint of how to turn the piece.
/// </summary>
public class TileBackground : MonoBehaviour {

    public Tile illuminatedTile;
    public int illuminatedTurn;

    public void Illuminate(Tile tile) {
        illuminatedTile = tile;
        illuminatedTurn = tile.turn;
    }

    public void Deluminate() {
        illuminatedTile = null;
    }
}
