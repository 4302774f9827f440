using UnityEngine;

/// <summary>
/// An obstacle on a stair
/// </summary>
public class ObstacleController : MonoBehaviour
{
    /// <summary>
    /// Shows the cube explode effect where the obstacle is and returns it to its pool
    /// </summary>
    public void Explode()
    {
        GameManager.Instance.CreateCubeExplodeEffect(transform.position);
        gameObject.SetActive(false);
    }
}
