/*
 * Shows one notice's time, title and content in three text fields; the return button destroys the
 * panel object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailsPanel : MonoBehaviour
{
    public Text mTime;
    public Text mName;
    public Text mContent;

    SystemTipData mInfo;

    public void InitItem(SystemTipData info)
    {
        mInfo = info;
        mTime.text = info.add_time;
        mName.text = info.title;
        mContent.text = info.content;
    }

    public void OnReturnClick()
    {
        Destroy(gameObject);
    }
}
