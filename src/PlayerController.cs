using UnityEngine;

/// <summary>
/// The player
/// </summary>
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Instance of PlayerController
    /// </summary>
    public static PlayerController Instance { get; private set; }

    /// <summary>
    /// Points a jump to the next stair passes through; fewer points make a faster jump
    /// </summary>
    public int movingPoints = 20;

    /// <summary>
    /// Fewest moving points, which is the player's maximum speed
    /// </summary>
    public int minMovingPoints = 10;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets the moving points to their minimum, the maximum speed
    /// </summary>
    public void MinimumMovingPoints()
    {
        movingPoints = minMovingPoints;
    }
}
