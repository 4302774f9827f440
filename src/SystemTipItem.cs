/*
 * Shows one system notice's time, title and content in a list row; clicking for details loads a
 * DetailsPanel under the settings canvas, which is looked up in Start, and hands it the same
 * notice data.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemTipItem : MonoBehaviour
{
    public Text mTime;
    public Text mName;
    public Text mContent;

    SystemTipData mInfo;
    string mDetailsPath = "UIPrefabs/DetailsPanel";

    Transform mCanvas;

    private void Start()
    {
        // Requires the settings canvas clone to exist under this exact name when the item starts.
        mCanvas = GameObject.Find("SettingCanvas(Clone)").transform;
    }

    public void InitItem(SystemTipData info)
    {
        mInfo = info;
        mTime.text = info.add_time;
        mName.text = info.title;
        mContent.text = info.content;
    }

    public void OnDetailsClick()
    {
        GameObject obj = Instantiate(Resources.Load(mDetailsPath) as GameObject, mCanvas);
        obj.transform.localPosition = Vector3.zero;
        // Passes the stored notice on; DetailsPanel dereferences it, so clicking before InitItem
        // throws.
        obj.GetComponent<DetailsPanel>().InitItem(mInfo);
    }

}
