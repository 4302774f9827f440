/*
 * Drives the top-level settings canvas. SettingManager calls InitUI once after creating the
 * canvas. InitUI puts the app name into texts, shows the button for the current 2D/3D mode, starts
 * the version and activation checks, shows the new-app badge and applies any downloaded
 * background. The async replies arrive in HandleHttpRequest_GetVersion and Set3DActive, which
 * reveal the update button and activation state. The mode buttons flip SettingData.mIs3D, which
 * the main panel hands back to the host on return.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SettingUIManager : MonoBehaviour
{
    public Text[] mNameTexts;
    public SettingReceiveInfo mSRI;

    //提示框
    public TipPanel mTip;

    public GameObject m3DBtn;
    public GameObject m2DBtn;
    public GameObject mTips;

    /// <summary>
    /// Placeholder searched for in every mNameTexts entry; e.g. "About XXXX" with appName "Demo"
    /// becomes "About Demo".
    /// </summary>
    string mInitName = "XXXX";

    public GameObject mTopUI_0, mTopUI_1;
    public Text mName;

    public void InitUI()
    {
        mSRI = SettingData.mInfo;
        GetComponent<RectTransform>().localPosition = Vector3.zero;

        for (int i = 0; i < mNameTexts.Length; i++)
        {
            // Replace changes each occurrence, so a text with the placeholder twice gets the name
            // twice; texts without it stay unchanged.
            mNameTexts[i].text = mNameTexts[i].text.Replace(mInitName, mSRI.appName);
        }

        #region 更新位置设置

        // A visible m3DBtn means 3D mode is on; clicking it switches to 2D, and m2DBtn does the
        // reverse.
        if (!SettingData.mIs3D)
        {
            m3DBtn.SetActive(false);
            m2DBtn.SetActive(true);
        }
        else
        {
            m3DBtn.SetActive(true);
            m2DBtn.SetActive(false);
        }

        #endregion

        #region 版本检测
        // The local version is shown at once; the reply may later show the newest version next to
        // it.
        mVersion.text = "v" + Application.version;
        SettingHttpRequest.Instance.GetVersion(HandleHttpRequest_GetVersion, Application.version);
        #endregion

        #region 应用商城链接检测
        if (PlayerPrefs.GetInt(SettingData.IsCanNewAPPKey) == 0)
        {
            mNewMoreApp.SetActive(true);
        }
        else
        {
            mNewMoreApp.SetActive(false);
        }
        #endregion

        #region UI动态背景图改变
        // Only when a background sprite has already been loaded does the header switch to the
        // second top bar with white title text; otherwise the prefab defaults stay.
        if (SettingData.mSettingBG != null)
        {
            mSettingBG.sprite = SettingData.mSettingBG;
            mTopUI_0.SetActive(false);
            mTopUI_1.SetActive(true);
            mName.color = Color.white;
        }

        #endregion


        #region 检测是否已经激活
        selsatra.SystemNetwork.Get3DActive(PlayerPrefs.GetString(SettingData.mInfo.token),Set3DActive);
        #endregion
        gameObject.SetActive(true);
    }


    //激活检测
    public void Set3DActive(bool isActivation)
    {
        Debug.Log("是否激活：" + isActivation.ToString());
        // Stored so On2DModeClick can let an activated user switch to 3D directly instead of
        // opening the activation panel.
        SettingData.mIs3DActivation = isActivation;
        // Only the matching indicator is turned on; the about-3D button appears only for users who
        // are not activated.
        if (isActivation)
        {
            mActiveTrue.SetActive(true);
        }
        else
        {
            mActiveFalse.SetActive(true);
            mAbout3DBtn.SetActive(true);
        }
    }


    private void HandleHttpRequest_GetVersion(VisualProgramme.EventBase eb)
    {
        HttpPack result = (HttpPack)eb.eventValue;
        if (result.result.code == 0)
        {
            //获取成功
            Debug.Log(result.result.data);
            VersionResult version = JsonMapper.ToObject<VersionResult>(result.result.data);
            // Plain string inequality, not an ordering: running "1.0.2" with latest "1.0.3" and
            // verify 1 shows "v1.0.3" and the update button, while verify 0 shows nothing even
            // when the versions differ.
            if (version.latest != Application.version && version.verify == 1)
            {
                mNowVersion.text = "v" + version.latest;
                mUpdateBtn.SetActive(true);
            }
        }
        else
        {
            //获取失败
            print("请求失败");
        }
        gameObject.SetActive(true);
    }

    #region 按钮事件

    public GameObject mUpdateBtn;
    public GameObject mUpdatePanel;

    /// <summary>
    /// 更改为2D系统
    /// </summary>
    public void On3DModeClick()
    {
        // The 3D button shows while in 3D, so this switches to 2D, which needs no activation
        // check.
        SettingData.mIs3D = false;
        m3DBtn.SetActive(false);
        m2DBtn.SetActive(true);
    }

    public GameObject mActiveTrue;
    public GameObject mActiveFalse;

    public void OnUpdatePanelClick()
    {
        mUpdatePanel.SetActive(true);
    }


    /// <summary>
    /// 更改为3D系统
    /// </summary>
    public void On2DModeClick()
    {
        // On Android the 3D path is blocked and the tip panel is shown instead, both here and in
        // OnShowActiveClick.
        if(Application.platform == RuntimePlatform.Android)
        {
            mTips.SetActive(true);
            return;
        }
        if (SettingData.mIs3DActivation)
        {
            SettingData.mIs3D = true;
            m3DBtn.SetActive(true);
            m2DBtn.SetActive(false);
        }
        else
        {
            OnShowActiveClick();
        }
    }

    public void OnShowActiveClick()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            mTips.SetActive(true);
            return;
        }
        // The activation panel is parented to this canvas, so it is destroyed together with it.
        ActivePanelUI.ShowActivePanel(transform);
    }

    //下一应用
    public GameObject mNewMoreApp;

    public GameObject mAbout3DBtn;
    public Image mSettingBG;

    public Text mVersion;
    public Text mNowVersion;

    public void OnMoreAppClick()
    {
        //有新应用
        if (PlayerPrefs.GetInt(SettingData.IsCanNewAPPKey) == 0)
        {
            // The first use opens the link saved under NewAPPUrlKey, sets the flag to 1 and hides
            // the badge; every later click opens the general market page.
            Application.OpenURL(PlayerPrefs.GetString(SettingData.NewAPPUrlKey));
            PlayerPrefs.SetInt(SettingData.IsCanNewAPPKey, 1);
            mNewMoreApp.SetActive(false);
        }
        else//没有新应用
        {
            Application.OpenURL(SettingData.mMoreAPPUrl);
        }
    }
    #endregion
}
