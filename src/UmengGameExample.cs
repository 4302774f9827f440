/*
 * Starts analytics with the current product's Android key and channel "Umeng", with logging only
 * in debug builds; if no product info is found, it logs an error instead.
 */
using UnityEngine;
using Umeng;

public class UmengGameExample : MonoBehaviour
{
    public static void StartAdd()
    {
        string appName = GameData.GetAppName();
        ProductInfo gameDataInfo = GameData.GetGameDataInfo(appName);
        if (gameDataInfo != null)
        {
            Analytics.StartWithAppKeyAndChannelId(gameDataInfo.AndroidMengKey, "Umeng");
            Analytics.SetLogEnabled(Debug.isDebugBuild);

            Debug.Log("初始化友盟");
        }
        else
        {
            Debug.LogError("游戏不存在 不能为空：" + appName);
        }
    }
}
