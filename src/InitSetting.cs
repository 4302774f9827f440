/*
 * Runs the startup flow. Awake initializes selsatra networking and shows the startup canvas. When
 * the 3D activation check answers, it sets up SettingManager and MoSetting with the token and
 * store URLs. When the startup screen ends, OnStartUpEnd starts the Android 3D SDK setup. It then
 * loads "L2Choose" unless both the 3D-mode key and the privacy key are stored, and otherwise goes
 * straight to scene index 2.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitSetting : MonoBehaviour
{
    void Awake()
    {
        selsatra.SystemNetwork.Init("game", selsatra.NetworkType.Formal, default(Color));
        selsatra.StartUpCanvas.Instance.ShowStartUp(OnStartUpEnd);
        // The callback ignores isAct and uses the answer only as the point at which settings are
        // initialized with the token and the product's store URLs.
        selsatra.SystemNetwork.Get3DActive(null, isAct =>
        {
            Debug.Log("StringEnum.token" + selsatra.StringEnum.token);
            ProductInfo gameDataInfo = GameData.GetGameDataInfo();

            SettingManager.InitSetting(new SettingReceiveInfo("game", selsatra.StringEnum.token));
            MoSetting.Init(GameData.GetAppName(), gameDataInfo.iosurl, gameDataInfo.androidurl);
        });
    }

    async void OnStartUpEnd()
    {
        // Started on the network host, which outlives the scene load below; this object does not.
        selsatra.NetworkManager.Instance.StartCoroutine(InitSDK());

        //测试是否激活
        Debug.Log("是否激活：");

        // Either missing key sends the player to the choice scene; for example, privacy accepted
        // but no stored mode still loads "L2Choose".
        if (!PlayerPrefs.HasKey(Wait2LoadLobby.IS3DKEY) || !PlayerPrefs.HasKey(PrivacyPolicy.IsAcceptKey))
        {
            SceneManager.LoadScene("L2Choose");
        }
        else
        {
            Enter2MainScene();
        }

        // Resets time to normal speed; MoSetting.OpenMoSettingView sets it to 0.
        Time.timeScale = 1;
    }

    /// <summary>
    /// After a one-second wait, loads the 3D library through JNI and hands it the current Unity
    /// activity; this needs the Android player, where AndroidJavaObject is backed by Java.
    /// </summary>
    public IEnumerator InitSDK()
    {
        yield return new WaitForSeconds(1);

        //创建3D对象
        AndroidJavaObject s3dApi = new AndroidJavaObject("com.vstar3d.S3DApi.S3DApi");
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        s3dApi.CallStatic("s3dLoad", activity);
        s3dApi.Call("createGameApi", activity);
    }
    public static void Enter2MainScene()
    {
        // Index 2 in the build settings, not a scene name.
        SceneManager.LoadScene(2);
        Debug.Log("enter");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
