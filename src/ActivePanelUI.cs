/*
 * Spawns the activation panel under the given canvas transform, centred and at unit scale. Its
 * buttons open an external store page, open the about panel on top, or destroy this panel.
 */
using UnityEngine;

public class ActivePanelUI : MonoBehaviour
{
    static string mActivePanelPath = "UIPrefabs/ActivePanel";
    public static void ShowActivePanel(Transform canvas)
    {
        GameObject obj = Instantiate(Resources.Load(mActivePanelPath), canvas) as GameObject;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }

    public void OnDownloadClick()
    {
        Application.OpenURL("https://apps.apple.com/cn/app/3d%E9%A5%AD/id1442423874");
    }

    public void OnReturnClick()
    {
        Destroy(gameObject);
    }

    public void OnAboutClick()
    {
        AboutUsPanel.ShowAboutPanel();
    }
}
