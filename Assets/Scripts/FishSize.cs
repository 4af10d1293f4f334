/// <summary>
/// Four fish sizes, implicitly numbered zero to three in declared order.
/// </summary>
public enum FishSize
{
    SQUARE11,
    RECT12,
    RECT23,
    SQUARE22,
}
