/*
 * Lists system notices each time the panel is enabled. OnEnable requests them, and the reply
 * handler replaces every child of mContent with one item per notice in the parsed list. A failed
 * request leaves the previous items in place.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class SystemTipPanel : MonoBehaviour
{
    public Transform mContent;

    string tipPrefabPath = "UIPrefabs/SystemTipItem";

    private void OnEnable()
    {
        RefreshTipsInfo();
    }

    void RefreshTipsInfo()
    {
        SettingHttpRequest.Instance.GetSystemTipsInfo(HandleHttpRequest_SystemTips);
    }

    void HandleHttpRequest_SystemTips(VisualProgramme.EventBase eb)
    {
        HttpPack result = (HttpPack)eb.eventValue;
        if (result.result.code == 0)
        {
            int num = mContent.childCount;
            for (int i = 0; i < num; i++)
            {
                // DestroyImmediate removes the child at once, so index 0 is the next remaining one
                // on each pass; the count is read first because childCount shrinks as children go.
                DestroyImmediate(mContent.GetChild(0).gameObject);
            }
            SystemTipsInfo info = JsonMapper.ToObject<SystemTipsInfo>(result.result.data);
            // With no list, the content stays empty after clearing.
            if(info.list == null)
            {
                return;
            }
            foreach (var it in info.list)
            {
                GameObject obj = Instantiate(Resources.Load(tipPrefabPath) as GameObject, mContent);
                obj.GetComponent<SystemTipItem>().InitItem(it);
            }
        }
    }

    public void OnReturnClick()
    {
        gameObject.SetActive(false);
    }
}
