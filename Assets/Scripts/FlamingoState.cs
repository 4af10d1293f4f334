/// <summary>
/// Three flamingo states, WAITING, EATING, then FINISH, numbered zero to two.
/// </summary>
public enum FlamingoState
{
    WAITING,
    EATING,
    FINISH,
}
