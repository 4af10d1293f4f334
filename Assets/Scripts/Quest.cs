/// <summary>
/// One quest from the quest list: collect targetNumber things of one kind (stars, candies of a
/// colour, levels, fish, cookies...) for reward coins, claimed once.
/// </summary>
public class Quest
{
    public string title;
    public string description;
    public string kind;
    public int color = -1;
    public int targetNumber;
    public int reward;
    public int collected;
    public bool claimed;

    public bool IsCompleted()
    {
        return collected >= targetNumber;
    }

    public string GetDescription()
    {
        return description;
    }
}
