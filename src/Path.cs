using System;

/// <summary>
/// One track of a tile: the two sides of the tile that it joins. The tile prefabs set them, and
/// Tile turns them with the tile.
/// </summary>
[Serializable]
public class Path
{
    /// <summary>
    /// In clockwise order, so a quarter turn clockwise is the next value.
    /// </summary>
    public enum DIRECTION { NORTH, EAST, SOUTH, WEST }

    public DIRECTION side1;
    public DIRECTION side2;
}
