/*
 * Controller for the main settings page: it opens and closes subpanels, edits nickname and avatar,
 * submits feedback and ends the session through the host callbacks. Server calls go through
 * SettingHttpRequest with a handler. Each handler treats result.code 0 as success and parses
 * result.data with LitJson. User info loads at Start and again after edits; its reply fills the
 * name and starts a coroutine that downloads the avatar. Leaving the page runs a SettingData
 * callback and destroys this panel's parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;

public class SettingMainPanelUI : MonoBehaviour
{
    public GameObject mModifyInfoPanel;
    public GameObject mUserAgreementPanel;
    public GameObject mPrivacyPolicyPanel;
    public GameObject mAboutUsPanel;
    public GameObject mSystemTipPanel;
    public GameObject mIdeaPanel;
    public GameObject mExitLoginPanel;

    public GameObject mMoreSettingPanel;

    public InputField mIdeaIF;
    public Text mFontCount;

    public Text mUserName;
    public Image mUserIcon;

    public Image mIconImage;
    public InputField mNameIF;

    public SettingUIManager mSUM;

    /// <summary>
    /// Last parsed user-info reply; null until the first successful fetch.
    /// </summary>
    UserInfo mUserInfo;

    private void Awake()
    {
        // Agreement and privacy panels start hidden regardless of their prefab state.
        mUserAgreementPanel.SetActive(false);
        mPrivacyPolicyPanel.SetActive(false);
    }

    private void Start()
    {
        // Keeps the character counter in step with the feedback field as the user types.
        mIdeaIF.onValueChanged.AddListener(OnIdeaChange);
        RefreshUserInfo();
    }

    //刷新用户信息
    void RefreshUserInfo()
    {
        // Async; mUserInfo stays null until the reply arrives, so avatar change before then
        // does nothing.
        SettingHttpRequest.Instance.GetUserInfo(HandleHttpRequest_GetUserInfo);
    }

    //显示3D版本说明界面
    public void OnAbout3DClick()
    {
        AboutUsPanel.ShowAboutPanel();
    }

    //点击更多设置
    public void OnMoreSettingClick()
    {
        mMoreSettingPanel.SetActive(true);
    }
    //退出更多设置界面
    public void OnReturnMoreSettingClick()
    {
        mMoreSettingPanel.SetActive(false);
    }


    //点击修改信息
    public void OnModifyInfoClick()
    {
        // The edit panel starts from the currently shown name and avatar.
        mIconImage.sprite = mUserIcon.sprite;
        mNameIF.text = mUserName.text;
        mModifyInfoPanel.SetActive(true);
    }

    //退出修改界面
    public void OnModifyReturnClick()
    {
        // Re-fetches so the page shows the server's values again after the editor closes.
        RefreshUserInfo();
        mModifyInfoPanel.SetActive(false);
    }

    //点击改变头像
    public void OnModifyIconClick()
    {
        // Camera prefab is parented to the settings canvas; it needs the mobile number, so nothing
        // opens until user info is loaded.
        if (mUserInfo == null) return;
        GameObject cameraObj = Instantiate(Resources.Load(AndroidCamera.ANDROIDCAMERA_PATH) as GameObject, mSUM.transform);
        cameraObj.transform.localPosition = Vector3.zero;
        // The camera component gets the edit icon image to update plus the user's mobile number.
        cameraObj.GetComponent<AndroidCamera>().Init(mIconImage, mUserInfo.info.mobile);
    }

    //保存修改信息
    public void OnSaveInfoClick()
    {
        // Only the nickname is sent; the reply handler closes the editor on success.
        SettingHttpRequest.Instance.ModifyName(HandleHttpRequest_ModifyInfo, mNameIF.text);
    }

    #region  加载其他界面

    //点击客服
    public void OnServiceClick()
    {
        // serviceID is appended to the support chat address; this needs SettingData.mInfo, which
        // InitSetting sets.
        Application.OpenURL(SettingData.ServiceURL + SettingData.mInfo.serviceID);
    }

    //点击用户协议
    public void OnUserAgreementClick()
    {
        mUserAgreementPanel.SetActive(true);
    }
    public void OnUserAgreementReturnClick()
    {
        mUserAgreementPanel.SetActive(false);
    }

    //点击隐私政策
    public void OnPrivacyPolicyClick()
    {
        mPrivacyPolicyPanel.SetActive(true);
    }

    public void OnPrivacyPolicyReturnClick()
    {
        mPrivacyPolicyPanel.SetActive(false);
    }

    //点击关于我们
    public void OnAboutUsClick()
    {
        mAboutUsPanel.SetActive(true);
    }

    public void OnAboutUsReturnClick()
    {
        mAboutUsPanel.SetActive(false);
    }

    //点击系统提示
    public void OnSystemTipClick()
    {
        mSystemTipPanel.SetActive(true);
    }

    //点击我有想法按钮
    public void OnIdeaClick()
    {
        mIdeaPanel.SetActive(true);
    }

    //退出我有想法界面
    public void OnIdeaReturnClick()
    {
        mIdeaPanel.SetActive(false);
    }
    //点击提交我有想法内容
    public void OnSubmitIdeaClick()
    {
        SettingHttpRequest.Instance.SubmitSuggest(HandleHttpRequest_SubmitIdea, mIdeaIF.text);
    }

    //退出登录
    public void OnExitLoginClick()
    {
        mExitLoginPanel.SetActive(true);
    }

    //确定退出登录
    public void OnDetermineExitClick()
    {
        // The host logout callback runs before the settings hierarchy is destroyed;
        // LoadSettingPanel must have set it.
        SettingData.mExitAction();
        Destroy(transform.parent.gameObject);
    }
    //取消退出登录
    public void OnCanelExitClick()
    {
        mExitLoginPanel.SetActive(false);
    }

    //退出设置界面
    public void OnRetunrClick()
    {
        // The current mode, possibly changed on the canvas, is handed back to the host before the
        // settings object is destroyed.
        SettingReturnInfo sri = new SettingReturnInfo();
        sri.is3D = SettingData.mIs3D;
        SettingData.mReturnAction(sri);
        Destroy(transform.parent.gameObject);
    }
    #endregion
    //游戏建议监听
    void OnIdeaChange(string value)
    {
        // Shows the length in characters, e.g. "hello" gives 5.
        mFontCount.text = value.Length.ToString();
    }

    //修改用户信息返回结果
    void HandleHttpRequest_ModifyInfo(VisualProgramme.EventBase eb)
    {
        HttpPack result = (HttpPack)eb.eventValue;
        if (result.result.code == 0)
        {
            // On success a tip confirms, user info reloads and the editor closes; on failure the
            // server's message is shown and the editor stays open.
            mSUM.mTip.ShowTip("修改成功");
            RefreshUserInfo();
            mModifyInfoPanel.SetActive(false);
        }
        else
        {
            mSUM.mTip.ShowTip(result.result.msg);
        }
    }
    //提交我有想法返回结果
    void HandleHttpRequest_SubmitIdea(VisualProgramme.EventBase eb)
    {
        HttpPack result = (HttpPack)eb.eventValue;
        if (result.result.code == 0)
        {
            // The feedback panel closes only on success, so a failed text can be submitted again.
            mIdeaPanel.SetActive(false);
            mSUM.mTip.ShowTip("提交成功");
        }
        else
        {
            mSUM.mTip.ShowTip("提交失败");
        }
    }

    //查询用户信息
    void HandleHttpRequest_GetUserInfo(VisualProgramme.EventBase eb)
    {
        HttpPack result = (HttpPack)eb.eventValue;
        print("获取到的信息" + result.result.data);
        if (result.result.code == 0)
        {
            // Parsed into UserInfo, whose nested info object holds nickname, head_pic and mobile.
            UserInfo info = JsonMapper.ToObject<UserInfo>(result.result.data);
            mUserInfo = info;
            mUserName.text = info.info.nickname;
            // The avatar download starts only after mUserInfo is set, because DownSprite reads
            // head_pic from it.
            StartCoroutine(DownSprite());
        }
        else
        {
            print("获取失败");
        }
    }

    //下载Sprite
    IEnumerator DownSprite()
    {
        using UnityWebRequest wr = new UnityWebRequest(mUserInfo.info.head_pic);
        // Passing true keeps the downloaded texture readable from scripts.
        DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
        wr.downloadHandler = texDl;
        //等待下载
        yield return wr.SendWebRequest();//等待下载
        // Only network errors are checked; on failure the previous avatar stays.
        if (!wr.isNetworkError)//下载结果判定
        {
            //下载成功  
            Texture2D t2d = texDl.texture;
            // The sprite covers the whole texture with a centred pivot; e.g. a 128x128 image gives
            // a Rect of 0,0,128,128.
            Sprite sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
            mUserIcon.sprite = sprite;
        }
    }




}
