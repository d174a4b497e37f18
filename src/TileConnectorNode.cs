using UnityEngine;

/// <summary>
/// Sits midway between two neighbouring cells; a double piece dropped near it covers both.
/// </summary>
public class TileConnectorNode : MonoBehaviour {

    public TileBackground tile1;
    public TileBackground tile2;
}
