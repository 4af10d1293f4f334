/// <summary>
/// Objects of the play scene that the game modes look up once they exist.
/// </summary>
public static class SharedReference
{
    public static UIOrderBox orderBox;
    public static MovesBox movesBox;
}
