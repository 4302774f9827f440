/*
 * Connects a Unity game to a remote HTTP backend and plays an intro video. GetMoreAppURLMgr and
 * SimulateAcc2GetToken both live on one lazily created GameObject (TokenGo). They run
 * UnityWebRequest form posts as coroutines against endpoints chosen by URLFactory's static
 * networkType, parse replies with LitJson and pass results to one stored static callback per
 * class. The promo-link manager records opened links as PlayerPrefs keys to decide whether red-dot
 * objects show, and the token helper registers a device-derived account, logging in when it
 * already exists. Ctrl_MovingCtrl plays a clip into a RawImage and then loads a scene, and
 * VersionController compares the server's latest version with the running one to show an update
 * panel a limited number of times.
 */
using LitJson;
using JsonArray = System.Collections.Generic.List<object>;
using JsonObject = System.Collections.Generic.Dictionary<string, object>;
using VisualProgramme;
using selsatra;
using SimpleUIFrame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

namespace SimulateAcc
{
    /// <summary>
    /// Fetches a promotional link from the server and tracks, per link, whether the user has opened
    /// it, which drives the visibility of registered red-dot objects.
    /// </summary>
    public class GetMoreAppURLMgr : MonoBehaviour
    {
        /// <summary>
        /// Only the latest callback is kept, because each GetMoreAppURLRequest replaces it, so a
        /// request still in flight reports to whoever asked last.
        /// </summary>
        static Action<GetMoreAppURLRespone> callbackAction;
        public static GetMoreAppURLMgr inst;

        public void Awake()
        {
            // Runs during AddComponent, so inst is already set when GetMoreAppURLRequest calls
            // inst.RequestURL right after adding the component.
            inst = this;
        }

        void RequestURL()
        {
            StartCoroutine(GetMoreAppURL());
        }

        static string offUrl = "https://appmarket.solnebex.net/";
        static string currentURL;
        /// <summary>
        /// The component is added to TokenGo only if it is not already there, so repeated calls
        /// reuse one instance.
        /// </summary>
        public static void GetMoreAppURLRequest(Action<GetMoreAppURLRespone> callback)
        {
            callbackAction = callback;
            if (!SimulateAcc2GetToken.TokenGo.GetComponent<GetMoreAppURLMgr>())
            {
                SimulateAcc2GetToken.TokenGo.AddComponent<GetMoreAppURLMgr>();
            }
            inst.RequestURL();
        }

        IEnumerator GetMoreAppURL()
        {
            // If a link is cached and not yet opened, the answer is already known and no request
            // is sent; with nothing cached the check returns false and the request runs.
            if (CheckIsNewURL())
            {
                callbackAction?.Invoke(new GetMoreAppURLRespone(true));
            }
            else
            {
                WWWForm form = new WWWForm();

                // Any platform other than Android, including the editor, is reported as ios.
                if (Application.platform == RuntimePlatform.Android)
                {
                    form.AddField("system", "android");
                }
                else
                {
                    form.AddField("system", "ios");
                }
                using UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getMoreAppURL(), form);
                yield return webRequest.SendWebRequest();

                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Debug.Log(webRequest.error);
                    callbackAction?.Invoke(new GetMoreAppURLRespone(false));
                    yield break;
                }
                else
                {
                    Debug.Log(webRequest.downloadHandler.text);
                }
                JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);

                // Only code "0" counts as success; any other code reports false to the callback.
                if (jsonData["code"].ToString() == "0")
                {

                    // Overwrites the cached link. The opened flag is keyed by the link text
                    // itself, so a different link from the server counts as new again.
                    currentURL = jsonData["data"]["link"].ToString();
                    Debug.Log("currentURL" + currentURL);
                    if (CheckIsNewURL())
                    {
                        Debug.Log("URL is not click");
                        callbackAction?.Invoke(new GetMoreAppURLRespone(true));
                    }
                    else
                    {
                        callbackAction?.Invoke(new GetMoreAppURLRespone(false));
                        Debug.Log("URL is Click");
                    }
                }
                else
                {
                    callbackAction?.Invoke(new GetMoreAppURLRespone(false));
                }
            }
        }

        /// <summary>
        /// True only when a link is cached and PlayerPrefs holds no key equal to that link; an
        /// empty cache logs an error and gives false.
        /// </summary>
        static bool CheckIsNewURL()
        {
            bool isNewURL = false;
            if (!string.IsNullOrEmpty(currentURL))
            {
                isNewURL = !PlayerPrefs.HasKey(currentURL);
            }
            else
            {
                Debug.LogError("url 不能为空");
            }

            return isNewURL;
        }



        /// <summary>
        /// Regaining focus, for example returning from the browser opened by OpenURL_Save, queries
        /// the server again and updates every red dot.
        /// </summary>
        private void OnApplicationFocus(bool Focus)
        {
            if (Focus)
            {
                ReflashAllRedPoints();
            }
        }

        static List<GameObject> redPoints = new List<GameObject>();
        /// <summary>
        /// Hides the object until the server answers, then triggers a refresh that covers all
        /// registered objects.
        /// </summary>
        public static void RegisterMoreIcon(GameObject redPoint)
        {
            redPoint.gameObject.SetActive(false);
            redPoints.Add(redPoint);
            ReflashAllRedPoints();
        }

        static void ReflashAllRedPoints()
        {
            GetMoreAppURLRequest((res) =>
            {
                // Destroyed entries compare equal to null through Unity's overloaded operator, so
                // they are skipped but stay in the list.
                for (int i = 0; i < redPoints.Count; i++)
                {
                    if (redPoints[i] != null)
                    {
                        if (res.IsHasNewURL)
                        {
                            redPoints[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            redPoints[i].gameObject.SetActive(false);
                        }

                    }
                }
            });
        }



        /// <summary>
        /// Needs a link cached by an earlier GetMoreAppURLRequest. An unopened link is opened and
        /// stored as a PlayerPrefs key, so CheckIsNewURL returns false afterwards; an already
        /// opened one sends the user to the fixed offUrl page instead.
        /// </summary>
        public static void OpenURL_Save()
        {
            if (!string.IsNullOrEmpty(currentURL))
            {
                if (CheckIsNewURL())
                {
                    Application.OpenURL(currentURL);
                    PlayerPrefs.SetString(currentURL, "clicked");
                }
                else
                {
                    Application.OpenURL(offUrl);
                }
            }
            else
            {
                Debug.LogError("先调用 GetMoreAppURLRequest 获得url");
            }
        }

    }

    /// <summary>
    /// Result handed to the SimulateAcc2GetToken callback: a success flag plus the token, which is
    /// empty or the last stored token on failure.
    /// </summary>
    public class Respone
    {
        /// <summary>
        /// 1是成功
        /// </summary>
        public bool IsSuccGet;
        public string Token;
        public Respone()
        {

        }
        public Respone(bool isSuccGet, string token)
        {
            this.IsSuccGet = isSuccGet;
            Token = token;
        }
    }
}
/// <summary>
/// 模拟账号获得Token
/// </summary>
namespace SimulateAcc
{
    /// <summary>
    /// request 的URL工厂
    /// </summary>
    public class URLFactory
    {
        /// <summary>
        /// Each getter returns the dev endpoint when networkType is Dev and the production endpoint
        /// for any other value.
        /// </summary>
        public static string getLoginURL()
        {
            if (networkType == NetworkType.Dev)
            {
                return loginURL_dev;
            }
            else
            {
                return loginURL;
            }
        }

        public static string getlregisterURL()
        {
            if (networkType == NetworkType.Dev)
            {
                return registerUrl_dev;
            }
            else
            {
                return registerUrl;
            }
        }

        public static string getMoreAppURL()
        {
            if (URLFactory.networkType == NetworkType.Dev)
            {
                return getMoreURL_dev;
            }
            else
            {
                return getMoreURL;
            }
        }

        static string registerUrl = "https://appcommon.api.solnebex.com/api/sign/register";
        static string loginURL = "https://appcommon.api.solnebex.com/api/sign/login";
        static string registerUrl_dev = "https://appcommon.api.solnebex.net/api/sign/register";
        static string loginURL_dev = "https://appcommon.api.solnebex.net/api/sign/login";

        /// <summary>
        /// Defaults to Dev, so all three getters return the dev endpoints until this is changed.
        /// </summary>
        public static NetworkType networkType = NetworkType.Dev;

         static string getMoreURL = "https://appcommon.api.solnebex.com/api/more/app";
        static string getMoreURL_dev = "https://appcommon.api.solnebex.net/api/more/app";

    }
}
namespace SimulateAcc
{
    /// <summary>
    /// Obtains an auth token for a device-derived account by registering first and logging in with
    /// the same credentials when registration reports the account exists.
    /// </summary>
    public class SimulateAcc2GetToken : MonoBehaviour
    {
        static string token = "";

        static Action<Respone> callbackAction;
        static GameObject tokenGo;
        /// <summary>
        /// Created on first access. Unity's bool conversion treats a destroyed object as false, so
        /// a new "HttpRequest" object is made if the old one was destroyed. It also hosts
        /// GetMoreAppURLMgr.
        /// </summary>
        public static GameObject TokenGo
        {
            get
            {
                if (!tokenGo)
                {
                    tokenGo = new GameObject("HttpRequest");
                }
                return tokenGo;
            }
        }

        /// <summary>
        /// Every call adds another component, whose Awake starts a fresh registration; all of them
        /// report to the single latest callback.
        /// </summary>
        public static void RegisterLoginAcc2GetToken(Action<Respone> callback)
        {
            {
                callbackAction = callback;
                TokenGo.AddComponent<SimulateAcc2GetToken>();
            }
        }
        public void Awake()
        {
            StartCoroutine(GetURL());
        }



        /// <summary>
        /// 注册模拟账号，账号已存在时登录
        /// </summary>
        /// <returns></returns>
        IEnumerator GetURL()
        {
            WWWForm form1 = new WWWForm();
       
           // Username and password are both "game1" followed by the first seven characters of the
           // device UUID; Substring throws if the UUID is shorter than seven characters.
           string acc="game1"+ selsatra.IOSUtil.GetIOSdeviceUUID().Substring(0, 7);

            form1.AddField("username", acc);
            form1.AddField("project", "game");
            form1.AddField("password", acc);

            using UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getlregisterURL(), form1);

            yield return webRequest.SendWebRequest();

            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
                callbackAction?.Invoke(new Respone(false, ""));
                yield break;
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            JsonData JD = JsonMapper.ToObject(webRequest.downloadHandler.text);

            // Code "-1" leads to login with the same credentials. Yielding the Login coroutine
            // runs it to completion inside this one, and Login invokes the callback itself.
            if (JD["code"].ToString() == "-1")
            {
                yield return Login(acc, acc);
            }
            else if (JD["code"].ToString() == "0")
            {
                // Stored in the static field, so later failure responses carry this last good
                // token.
                token = JD["data"]["token"].ToString();
                //注册成功
                callbackAction?.Invoke(new Respone(true, token));
            }
            else
            {
                //注册失败
                callbackAction?.Invoke(new Respone(false, token));
            }
        }


        /// <summary>
        /// 模拟登陆，获取Token
        /// </summary>
        /// <param name="acc"></param>
        /// <param name="psw"></param>
        /// <returns></returns>
        public IEnumerator Login(string acc, string psw)
        {
            // Sends the same form fields as registration, posted to the login endpoint; the
            // callback fires exactly once on each path.
            WWWForm form1 = new WWWForm();
            form1.AddField("username", acc);
            Debug.Log(SystemInfo.deviceUniqueIdentifier);
            form1.AddField("project", "game");
            form1.AddField("password", psw);
            using UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getLoginURL(), form1);

            yield return webRequest.SendWebRequest();

            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.LogError(webRequest.error);
                // Failures pass the previously stored token, not an empty string.
                callbackAction?.Invoke(new Respone(false, token));
                yield break;
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            JsonData JD = JsonMapper.ToObject(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(webRequest.downloadHandler.text)));


            if (JD["code"].ToString() == "0")
            {
                token = JD["data"]["token"].ToString();
                //login 成功
                callbackAction?.Invoke(new Respone(true, token));
            }
            else
            {
                //login 失败
                callbackAction?.Invoke(new Respone(false, token));
            }
        }




        void Update()
        {

        }



    }
}


namespace SimpleUIFrame
{
    /// <summary>
    /// Plays videoToPlay into a RawImage with its audio routed to an AudioSource, then loads the
    /// next scene once playback ends.
    /// </summary>
    public class Ctrl_MovingCtrl : MonoBehaviour
    {
        public UnityEngine.UI.RawImage image;
        public UnityEngine.Video.VideoClip videoToPlay;
        private UnityEngine.Video.VideoPlayer videoPlayer;
        private UnityEngine.Video.VideoSource videoSource;
        private UnityEngine.AudioSource audioSource;

        public GameObject btnVideosPlay;


        void Start()
        {
            // Keeps the player running while the app is unfocused, so the video and the scene
            // change after it are not held up.
            Application.runInBackground = true;
        }
        /// <summary>
        /// videoPlayer is assigned only inside playVideo, so this needs PlayVideos to have started
        /// first.
        /// </summary>
        public bool IsPlaying()
        {
            return videoPlayer.isPlaying;
        }
        /// <summary>
        /// 播放video
        /// </summary>
        public void PlayVideos()
        {
            StartCoroutine(playVideo());
        }
        /// <summary>
        /// GetComponent returns the first VideoPlayer on this object, which is the one playVideo
        /// added.
        /// </summary>
        public void PauseVideos()
        {
            gameObject.GetComponent<UnityEngine.Video.VideoPlayer>().Pause();
        }
        public void ContinueVideos()
        {
            gameObject.GetComponent<UnityEngine.Video.VideoPlayer>().Play();
        }
        #region Frame Capture
        /// <summary>
        /// Each run adds a new VideoPlayer and AudioSource, so it is meant to be started once per
        /// object.
        /// </summary>
        IEnumerator playVideo()
        {
            //Add VideoPlayer to the GameObject
            videoPlayer = gameObject.AddComponent<VideoPlayer>();

            //Add AudioSource
            audioSource = gameObject.AddComponent<AudioSource>();

            //Disable Play on Awake for both Video and Audio
            videoPlayer.playOnAwake = false;
            audioSource.playOnAwake = false;
            //We want to play from a video clip, so set the VideoSource accordingly
            videoPlayer.source = VideoSource.VideoClip;

            //Set Audio Output to AudioSource
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

            //Assign the Audio from Video to AudioSource to be played
            videoPlayer.EnableAudioTrack(0, true);
            // Audio track 0 is enabled and routed before Prepare so that the sound plays through
            // audioSource.
            videoPlayer.SetTargetAudioSource(0, audioSource);

            //Set video To Play
            videoPlayer.clip = videoToPlay;

            //Prepare Video to prevent Buffering
            videoPlayer.Prepare();

            //Wait until video is prepared
            while (!videoPlayer.isPrepared)
            {
                // Checks once per frame, because preparing is asynchronous and the texture is not
                // ready until isPrepared.
                yield return null;
            }
            //Assign the Texture from Video to RawImage to be displayed
            image.texture = videoPlayer.texture;

            //Play Video
            videoPlayer.Play();
            //Play Sound
            audioSource.Play();

            
            //Wait until video is finished; a paused video has not finished
            while (videoPlayer.isPlaying || videoPlayer.isPaused)
            {
                // The isPaused check keeps PauseVideos from being taken as the end of the clip.
                yield return null;
            }

            // Without the Wait2LoadLobby.IS3DKEY preference the player goes to the "L2Choose"
            // scene; once it exists, build index 2 loads.
            if (!PlayerPrefs.HasKey(Wait2LoadLobby.IS3DKEY))
            {
               UnityEngine.SceneManagement.SceneManager.LoadScene("L2Choose");

            }

            else
            {
               UnityEngine.SceneManagement.SceneManager.LoadScene(2);

            }
            
        }
        #endregion
    }
}
namespace SimpleUIFrame
{
    /// <summary>
    /// Asks the version service for the latest build and, when it differs from the running one,
    /// shows an update panel.
    /// </summary>
    public class VersionController : MonoBehaviour
    {
        public UnityEngine.UI.Text mNowVersion;
        public GameObject mUpdatePanel;

        /// <summary>
        /// Handles HttpHelper's response; eb.eventValue is cast to HttpPack, and the cast throws
        /// for any other type.
        /// </summary>
        void HandleHttpRequest_GetVersion(EventBase eb)
        {
            HttpPack pack = (HttpPack)eb.eventValue;


            if (pack.result.code == 0)
            {
                Debug.Log(pack.result.data);
                VersionResult version = JsonMapper.ToObject<VersionResult>(pack.result.data);
                // Plain string inequality, so any difference, older or newer, counts as an update.
                if (version.latest != Application.version)
                {
                    // GetInt returns 0 for a missing key. The counter goes up only when the panel
                    // appears, so it shows at counts 0, 1 and 2 and then stops until the versions
                    // match and the count is reset.
                    if (PlayerPrefs.GetInt(DataManager.TipUpdateCount) < 3)
                    {
                        mNowVersion.text = "v" + version.latest;
                        //更新提示
                        StartCoroutine(ShowUpdatePanel());

                    }
                }
                else
                {
                    //version == NewVersion
                    PlayerPrefs.SetInt(DataManager.TipUpdateCount, 0);
                }

            }
            else
            {
                //请求失败
                print("请求失败");
            }
        }

        private IEnumerator ShowUpdatePanel()
        {
            // The panel appears three seconds after the response, and the counter is increased at
            // that moment.
            yield return new WaitForSeconds(3);
            PlayerPrefs.SetInt(DataManager.TipUpdateCount, PlayerPrefs.GetInt(DataManager.TipUpdateCount) + 1);
            mUpdatePanel.SetActive(true);
        }
        /// <summary>
        /// 拿到版本号
        /// </summary>
        /// <param name="version"></param>
        public void GetVersion(string version)
        {
            // The body is JSON with version and project fields, and the reply is routed to
            // HandleHttpRequest_GetVersion.
            JsonData data = new JsonData();
            data["version"] = version;


            data["project"] = SettingData.mUrlParameter;//bundle code

            HttpHelper.Instance.HttpPost(HandleHttpRequest_GetVersion, "https://appcommon.api.solnebex.com/api/version/query", null, data.ToJson());
        }



    }

    class DataManager
    {
        /// <summary>
        /// PlayerPrefs key under which the update-prompt counter is stored.
        /// </summary>
        public static string TipUpdateCount { get; set; } = "Tip";
    }
}
 
/// <summary>
/// Serializable so Unity shows it in the Inspector; it holds an int length and an array of
/// addressable prefab references.
/// </summary>
[System.Serializable]
public struct ThemeZone
{
    public int length;
    public UnityEngine.AddressableAssets.AssetReference[] prefabList;
}
namespace Umeng
{
    /// <summary>
    /// Values start at 1, so default(JSONNodeType), which is 0, matches none of the named members.
    /// </summary>
    public enum JSONNodeType
    {
        Array = 1,
        Object = 2,
        String = 3,
        Number = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7,
    }
}
