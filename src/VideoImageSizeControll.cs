using UnityEngine;

/// <summary>
/// Fits the video image to a 2436x1125 source aspect ratio.
/// </summary>
public class VideoImageSizeControll : MonoBehaviour
{
    public bool mIsUpDownEmpty = false;

    public float mMP4Width = 2436;
    public float mMP4Height = 1125;
    // Start is called before the first frame update
    void Start()
    {
        Vector3 res = GetComponent<RectTransform>().sizeDelta;

        if (mIsUpDownEmpty)
        {
            // Sets the height from the width: a width of 2436 gives a height of 1125.
            res.y = GetComponent<RectTransform>().rect.width * (mMP4Height/ mMP4Width);
        }
        else
        {
            // Sets the width from the height: a height of 1125 gives a width of 2436.
            res.x = GetComponent<RectTransform>().rect.height * (mMP4Width / mMP4Height);
        }
        GetComponent<RectTransform>().sizeDelta = res;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
