/*
 * Opens a full-screen info panel from a resources prefab and reports how long it stayed open. If
 * the screen is wider than tall, Init forces portrait and remembers this so the return handler can
 * restore landscape. Update adds up unscaled seconds. The return handler sends that time truncated
 * to whole seconds (12.7 becomes 12) and then destroys the panel.
 */
using UnityEngine;

public class AboutUsPanel : MonoBehaviour
{
    static string mAboutPanelPath = "UIPrefabs/AboutCanvas";
    //展示界面
    public static void ShowAboutPanel()
    {
        GameObject obj = Instantiate(Resources.Load(mAboutPanelPath)) as GameObject;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<AboutUsPanel>().Init();
    }


    bool mIsPortrait = true;

    float mTime;

    private void Update()
    {
        // Unscaled time keeps counting even while the game's timeScale is zero.
        mTime += Time.unscaledDeltaTime;
    }

    void Init()
    {
        if (Screen.width > Screen.height)
        {
            Screen.orientation = ScreenOrientation.Portrait;
            mIsPortrait = false;
        }
        gameObject.SetActive(true);
    }

    //点击返回
    public void OnReturnClick()
    {
        if (!mIsPortrait)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        SettingHttpRequest.Instance.VisitsAboutPanel(null,(int)mTime);
        Destroy(gameObject);
    }
}
