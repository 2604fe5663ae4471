/// <summary>
/// Holds a long id, an item ID and a count.
/// </summary>
public class SqliteItem
{
    public long id;
    public int itemID;
    public int count;
}
