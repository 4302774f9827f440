using UnityEngine;

/// <summary>
/// An item on a stair: coin, bonus score, mystery box, heart or magnet
/// </summary>
public class ItemController : MonoBehaviour
{
    /// <summary>
    /// Kind of this item, which picks its explode effect
    /// </summary>
    public ItemType itemType;

    private bool isMoving;
    private float movingSpeed;
    private Vector3 targetPos;

    /// <summary>
    /// Local position of the item's spot on its stair: where it goes while it moves
    /// </summary>
    public Vector3 Spot => isMoving ? targetPos : transform.localPosition;

    private void OnEnable()
    {
        isMoving = false;
    }

    /// <summary>
    /// Shows this item's explode effect where it is and returns it to its pool
    /// </summary>
    public void ExplodeCoin()
    {
        switch (itemType)
        {
            case ItemType.Coin: GameManager.Instance.CreateCoinExplodeEffect(transform.position); break;
            case ItemType.Bonus_Score: GameManager.Instance.CreateBonusScoreExplodeEffect(transform.position); break;
            case ItemType.Mystery_Box: GameManager.Instance.CreateMysteryBoxExplodeEffect(transform.position); break;
            case ItemType.Heart: GameManager.Instance.CreateHeartExplodeEffect(transform.position); break;
            case ItemType.Magnet: GameManager.Instance.CreateMagnetExplodeEffect(transform.position); break;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the item on its stair to position, at speed units per second
    /// </summary>
    public void MoveToPosition(float speed, StairPosition position)
    {
        movingSpeed = speed;
        targetPos = StairController.LocalPosition(position);
        isMoving = true;
    }

    private void Update()
    {
        if (!isMoving) return;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, movingSpeed * Time.deltaTime);
        isMoving = transform.localPosition != targetPos;
    }
}
