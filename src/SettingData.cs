/*
 * Static state shared by the settings screens. SettingManager.InitSetting fills mInfo and
 * mUrlParameter. LoadSettingPanel sets the two callbacks and mIs3D. The canvas toggles mIs3D and
 * records mIs3DActivation. InitUI reads mSettingBG and treats null as no custom background. The
 * PlayerPrefs flag uses 0, which GetInt also returns for a missing key, to mean the new-app link
 * has not been opened yet.
 */
using UnityEngine;

public class SettingData
{
    public const string mUrl = "https://appcommon.api.app-platform.example/api/";
    public static string mUrlParameter;
    public const string mPrefabPath = "UIPrefabs/SettingCanvas";

    public static SettingReceiveInfo mInfo;

    //客服
    public const string ServiceURL = "https://chat.95ykf.com/chat?comid=YOUR_COMPANY_ID&hidenav=true&history=true&wg=";

    public static System.Action<SettingReturnInfo> mReturnAction;
    public static System.Action mExitAction;

    public static bool mIs3D;

    public static bool mIs3DActivation;

    public const string mMoreAPPUrl = "https://appmarket.app-platform.example/";

    public const string NewAPPUrlKey = "NewAPPUrlKey";//跳转的链接
    public const string IsCanNewAPPKey = "IsCanNewAPPKey";//当前是否能跳转至新应用    //0能 1不能

    public static Sprite mSettingBG;
}

public class SettingReceiveInfo
{
    public string appName;
    public string urlParameter;
    public string token;
    public string serviceID;

    public string androidAppPath;
    public string iosAppPath;

    public SettingReceiveInfo(string appName, string urlParameter, string token, string serviceID, string androidAppPath, string iosAppPath)
    {
        this.appName = appName;
        this.urlParameter = urlParameter;
        this.token = token;
        this.serviceID = serviceID;
        this.androidAppPath = androidAppPath;
        this.iosAppPath = iosAppPath;
    }

    /// <summary>
    /// Leaves appName, serviceID and both app paths null, so the app-name substitution in InitUI
    /// and the service link then work with null.
    /// </summary>
    public SettingReceiveInfo(string urlParameter, string token)
    {
        this.urlParameter = urlParameter;
        this.token = token;
    }

}

public class SettingReturnInfo
{
    public bool is3D;
}
