/// <summary>
/// Holds a shop ID and a count.
/// </summary>
public class ShopLog
{
    public int shopID;
    public int count;
}
