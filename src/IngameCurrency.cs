/// <summary>
/// The player's in-game currency, kept in the save.
/// </summary>
public class IngameCurrency
{
    public static readonly IngameCurrency Instance = new IngameCurrency();

    public int Currency
    {
        get { return PlayerPrefsSerializer.GetInt("currency", 0); }
    }
}
