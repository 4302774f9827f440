/// <summary>
/// The player's choices that the character reads.
/// </summary>
public class PlayerData
{
    public static PlayerData instance = new PlayerData();

    public int usedAccessory;
}
