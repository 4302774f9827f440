/*
 * On Start, downloads the remote 3D switch list and sets IsClose when this app's entry disables
 * 3D. Analytics starts only after that has finished. IS3DKEY names the PlayerPrefs entry other
 * views check for a stored mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimulateAcc;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

public class Wait2LoadLobby : MonoBehaviour
{
    public static string IS3DKEY = "IS3DKEY";

    public static bool IsClose = false;

    private SimpleUIFrame.Ctrl_MovingCtrl mp4Player;

    IEnumerator GetSwitchList(string appName)
    {
        WWW www = new WWW("http://config.example/Info/Inservice_info.txt");
        yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);

            Info info=JsonConvert.DeserializeObject<Info>(www.text);
            // A null parse result or a null list gives a count of 0, so the loop is skipped; when
            // names are duplicated, the last match wins.
            for (int i = 0; i < (info?.sProductNameList?.Count ?? 0); i++)
            {
                Product3dInfo product3DInfo= info.sProductNameList[i];
                if (product3DInfo.ProductNameParam == appName)
                {
                    IsClose = !product3DInfo.IsShow3D;
                    Debug.Log(IsClose);
                }
            }

        }
    }
    IEnumerator Start()
    {
        string appName = GameData.GetAppName();
        // Waiting on the nested coroutine holds back analytics until the request ends, whether or
        // not it succeeds.
        yield return GetSwitchList(appName);

        UmengGameExample.StartAdd();
    }
}
