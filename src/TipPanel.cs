using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box of the settings canvas: shows the text, then hides itself after mShowTime seconds.
/// </summary>
public class TipPanel : MonoBehaviour
{
    public Text mText;
    public float mShowTime = 2f;

    public void ShowTip(string text)
    {
        mText.text = text;
        gameObject.SetActive(true);
        StopCoroutine("HideTip");
        StartCoroutine("HideTip");
    }

    IEnumerator HideTip()
    {
        yield return new WaitForSeconds(mShowTime);
        gameObject.SetActive(false);
    }
}
