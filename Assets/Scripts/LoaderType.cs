/// <summary>
/// Two loader kinds: SPRITE is zero and IMAGE is one.
/// </summary>
public enum LoaderType
{
    SPRITE,
    IMAGE,
}
