using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stair: carries obstacles and an item on its StairPositions and can move side to side
/// </summary>
public class StairController : MonoBehaviour
{
    private static readonly float[] positionsX = { 0f, 0.5f, -0.5f, -1f, 1f };
    private readonly List<StairPosition> usedPositions = new List<StairPosition>();
    private bool isMoving;
    private float cycles, limitLeft, limitRight, timer, startX;
    private LerpType lerpType;

    /// <summary>
    /// Local position of a StairPosition on a stair: across the width (x), on top (y 0.5)
    /// </summary>
    public static Vector3 LocalPosition(StairPosition position)
    {
        return new Vector3(positionsX[(int)position], 0.5f, 0f);
    }

    /// <summary>
    /// Empties the stair and stops it, then places one item of itemType (when withItem) and up to
    /// obstacles obstacles, each on its own random free position, so at most 5 objects in all.
    /// </summary>
    public void CreateObjects(int obstacles, bool withItem, ItemType itemType)
    {
        // A stair is only reused through here, so anything left on it from its last use goes
        // back to its pool.
        foreach (Transform child in transform)
        {
            if (child.GetComponent<ItemController>() != null || child.GetComponent<ObstacleController>() != null)
            {
                child.gameObject.SetActive(false);
            }
        }
        usedPositions.Clear();
        isMoving = false;

        if (withItem)
        {
            Vector3 pos = LocalPosition(TakeFreePosition());
            switch (itemType)
            {
                case ItemType.Coin: GameManager.Instance.CreateCoin(pos, transform); break;
                case ItemType.Bonus_Score: GameManager.Instance.CreateBonusScore(pos, transform); break;
                case ItemType.Mystery_Box: GameManager.Instance.CreateMysteryBox(pos, transform); break;
                case ItemType.Heart: GameManager.Instance.CreateHeart(pos, transform); break;
                case ItemType.Magnet: GameManager.Instance.CreateMagnet(pos, transform); break;
            }
        }
        for (int i = 0; i < obstacles && usedPositions.Count < positionsX.Length; i++)
        {
            GameManager.Instance.CreateObstacle(LocalPosition(TakeFreePosition()), transform);
        }
    }

    /// <summary>
    /// Puts a coin on every free position
    /// </summary>
    public void FillCoins()
    {
        FindUsedPositions();
        while (usedPositions.Count < positionsX.Length)
        {
            GameManager.Instance.CreateCoin(LocalPosition(TakeFreePosition()), transform);
        }
    }

    /// <summary>
    /// Puts an obstacle on every free position
    /// </summary>
    public void FillObstacles()
    {
        FindUsedPositions();
        while (usedPositions.Count < positionsX.Length)
        {
            GameManager.Instance.CreateObstacle(LocalPosition(TakeFreePosition()), transform);
        }
    }

    /// <summary>
    /// Moves the stair from x + limitLeft to x + limitRight and back (x is where it is now),
    /// frequency × speed times per second, eased by lerpType on each way.
    /// </summary>
    public void Move(float frequency, float limitLeft, float limitRight, float speed, LerpType lerpType)
    {
        cycles = frequency * speed;
        this.limitLeft = limitLeft;
        this.limitRight = limitRight;
        this.lerpType = lerpType;
        startX = transform.position.x;
        timer = 0f;
        isMoving = true;
    }

    private void Update()
    {
        if (!isMoving) return;
        timer += Time.deltaTime;
        float t = Mathf.PingPong(timer * cycles * 2f, 1f);
        if (lerpType == LerpType.EaseIn) t = t * t;
        else if (lerpType == LerpType.EaseOut) t = 1f - (1f - t) * (1f - t);
        else if (lerpType == LerpType.SmoothStep) t = Mathf.SmoothStep(0f, 1f, t);
        Vector3 pos = transform.position;
        transform.position = new Vector3(startX + Mathf.Lerp(limitLeft, limitRight, t), pos.y, pos.z);
    }

    /// <summary>
    /// The positions of the stair's active items and obstacles as they are now (a moving item's is
    /// where it goes), since objects explode and items move after CreateObjects placed them
    /// </summary>
    private void FindUsedPositions()
    {
        usedPositions.Clear();
        foreach (Transform child in transform)
        {
            ItemController item = child.GetComponent<ItemController>();
            if (!child.gameObject.activeSelf || (item == null && child.GetComponent<ObstacleController>() == null)) continue;
            StairPosition position = NearestPosition(item != null ? item.Spot : child.localPosition);
            if (!usedPositions.Contains(position)) usedPositions.Add(position);
        }
    }

    /// <summary>
    /// The StairPosition nearest to a local position on the stair (a moved item stops within a hair of its spot)
    /// </summary>
    private static StairPosition NearestPosition(Vector3 local)
    {
        int nearest = 0;
        for (int i = 1; i < positionsX.Length; i++)
        {
            if (Mathf.Abs(positionsX[i] - local.x) < Mathf.Abs(positionsX[nearest] - local.x)) nearest = i;
        }
        return (StairPosition)nearest;
    }

    private StairPosition TakeFreePosition()
    {
        List<StairPosition> free = new List<StairPosition>();
        for (int i = 0; i < positionsX.Length; i++)
        {
            if (!usedPositions.Contains((StairPosition)i)) free.Add((StairPosition)i);
        }
        StairPosition position = free[Random.Range(0, free.Count)];
        usedPositions.Add(position);
        return position;
    }
}
