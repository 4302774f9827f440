/// <summary>
/// State of the game
/// </summary>
public enum GameState { Prepare, Playing, Revive, GameOver }

/// <summary>
/// Kinds of item a stair can carry
/// </summary>
public enum ItemType { Coin, Bonus_Score, Mystery_Box, Heart, Magnet }

/// <summary>
/// Places on a stair, across its width
/// </summary>
public enum StairPosition { CENTER, MIDDLE_RIGHT, MIDDLE_LEFT, CORNER_LEFT, CORNER_RIGHT }

/// <summary>
/// What picking up a mystery box can do
/// </summary>
public enum MysteryBoxEventType { Destroy_All_Obstacles, Collect_All_Coins, Fill_Coin, Fill_Obstacle, Maximum_Player_Speed, Fix_Item_Position }

/// <summary>
/// Easing of a moving stair: Linear, EaseIn (t²), EaseOut (1 - (1 - t)²) or SmoothStep
/// </summary>
public enum LerpType { Linear, EaseIn, EaseOut, SmoothStep }

/// <summary>
/// An item type, the score from which it can be created and its chance (0 to 1)
/// </summary>
[System.Serializable]
public class ItemData
{
    public ItemType itemType;
    public int scoreToCreate;
    public float frequency;
}

/// <summary>
/// A mystery box event and its chance (0 to 1)
/// </summary>
[System.Serializable]
public class EventData
{
    public MysteryBoxEventType eventType;
    public float frequency;
}

/// <summary>
/// How stairs move while the score is from minScoreToCreate up to, not including, maxScoreToCreate.
/// See StairController.Move for frequency, limits and speed.
/// </summary>
[System.Serializable]
public class MovingStairData
{
    public int minScoreToCreate;
    public int maxScoreToCreate;
    public float minMovingSpeed;
    public float maxMovingSpeed;
    public float frequency;
    public float limitLeft;
    public float limitRight;
    public LerpType[] lerpType;
}
