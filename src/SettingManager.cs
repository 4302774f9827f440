/*
 * Static entry points the host app calls. InitSetting must come first, because the canvas's InitUI
 * dereferences SettingData.mInfo; it also starts the background and more-app requests.
 * LoadSettingPanel then prepares input, locks portrait, stores the callbacks and mode, and builds
 * the canvas.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using VisualProgramme;

public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// 是否有新应用
    /// </summary>
    public static bool IsHaveNewApp()
    {
        // A missing key reads as 0, so a fresh install reports a new app until the link is first
        // opened.
        if(PlayerPrefs.GetInt(SettingData.IsCanNewAPPKey) != 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 初始化设置界面
    /// </summary>
    /// <param name="sri"></param>
    public static void InitSetting(SettingReceiveInfo sri)
    {
        SettingData.mInfo = sri;
        SettingData.mUrlParameter = sri.urlParameter;
        SettingHttpRequest.Instance.GetSettingBG();
        SettingHttpRequest.Instance.GetMoreApp();


    }


    /// <summary>
    /// 加载设置界面
    /// </summary>
    public static void LoadSettingPanel(Action<SettingReturnInfo> returnAction, Action exitLoginAction,bool is3D)
    {
        // Without an EventSystem in the scene, uGUI buttons receive no clicks, so one is created
        // only when none exists.
        if (!FindObjectOfType<EventSystem>())
        {
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            //进行输入管理
            eventSystem.AddComponent<StandaloneInputModule>();
        }

        Screen.orientation = ScreenOrientation.Portrait;
        
        SettingData.mReturnAction = returnAction;
        SettingData.mExitAction = exitLoginAction;
        SettingData.mIs3D = is3D;
        GameObject settingObj = Instantiate(Resources.Load(SettingData.mPrefabPath) as GameObject);
        settingObj.transform.position = Vector3.zero;

        // InitUI runs only after the callbacks and mode are stored, since it reads
        // SettingData.mIs3D.
        settingObj.GetComponent<SettingUIManager>().InitUI();
    }


}
