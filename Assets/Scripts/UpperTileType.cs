/// <summary>
/// A layer over a tile cell: none, or a wire lock.
/// </summary>
public enum UpperTileType
{
    NONE,
    WIRE_LOCK,
}
