using System.Collections;
using UnityEngine;

/// <summary>
/// A score text that rises and then returns to its pool
/// </summary>
public class TextMeshController : MonoBehaviour
{
    /// <summary>
    /// Seconds the text is shown
    /// </summary>
    [SerializeField] private float showTime = 1f;

    /// <summary>
    /// Shows "+score" on this object's TextMesh and moves it up at speed units per second
    /// </summary>
    public void SetScoreAndMoveUp(int score, float speed)
    {
        GetComponent<TextMesh>().text = "+" + score;
        StartCoroutine(MovingUp(speed));
    }

    private IEnumerator MovingUp(float speed)
    {
        float timer = 0f;
        while (timer < showTime)
        {
            timer += Time.deltaTime;
            transform.position += Vector3.up * speed * Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
