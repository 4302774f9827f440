using System.Collections;
using UnityEngine;

/// <summary>
/// A stair left behind, which grows and fades out, then returns to its pool
/// </summary>
public class FadingStairController : MonoBehaviour
{
    private Vector3 startScale;
    private Color startColor;

    private void Awake()
    {
        startScale = transform.localScale;
        startColor = GetComponent<Renderer>().material.color;
    }

    /// <summary>
    /// Scales the stair up to scaleUp times its size and fades it out over GameManager's
    /// StairFadingTime
    /// </summary>
    public void FadingGround(float scaleUp)
    {
        StartCoroutine(Fading(scaleUp));
    }

    private IEnumerator Fading(float scaleUp)
    {
        Material material = GetComponent<Renderer>().material;
        Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        float fadingTime = GameManager.Instance.StairFadingTime;
        float timer = 0f;
        while (timer < fadingTime)
        {
            timer += Time.deltaTime;
            float t = timer / fadingTime;
            transform.localScale = Vector3.Lerp(startScale, startScale * scaleUp, t);
            material.color = Color.Lerp(startColor, endColor, t);
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
