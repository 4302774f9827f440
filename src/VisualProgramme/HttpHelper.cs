using System.Collections;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using VisualProgramme.EventHandler;

/// <summary>
/// A server reply: code 0 is success, msg the server's message, data the reply's "data" as JSON text.
/// </summary>
public class HttpPack
{
    public Result result = new Result();

    public class Result
    {
        public int code;
        public string msg;
        public string data;
    }
}

namespace VisualProgramme
{
    /// <summary>
    /// The value handed to an event callback.
    /// </summary>
    public class EventBase
    {
        public object eventValue;

        public EventBase(object eventValue)
        {
            this.eventValue = eventValue;
        }
    }

    /// <summary>
    /// Posts JSON to the server from one object that outlives scene loads, and hands the reply, wrapped in an
    /// HttpPack, to the callback. A failed request gives code -1 with the error as msg.
    /// </summary>
    public class HttpHelper : MonoBehaviour
    {
        static HttpHelper instance;

        public static HttpHelper Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject go = new GameObject("HttpHelper");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<HttpHelper>();
                }
                return instance;
            }
        }

        public void HttpPost(EventCallBack callback, string url, string token, string json)
        {
            StartCoroutine(Post(callback, url, token, json));
        }

        IEnumerator Post(EventCallBack callback, string url, string token, string json)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            upload.contentType = "application/json";
            UnityWebRequest webRequest = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), upload);
            if (!string.IsNullOrEmpty(token))
            {
                webRequest.SetRequestHeader("Token", token);
            }
            yield return webRequest.SendWebRequest();

            HttpPack pack = new HttpPack();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
                pack.result.code = -1;
                pack.result.msg = webRequest.error;
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
                JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
                pack.result.code = (int)jsonData["code"];
                pack.result.msg = jsonData["msg"].ToString();
                pack.result.data = jsonData["data"].ToJson();
            }
            if (callback != null)
            {
                callback(new EventBase(pack));
            }
        }
    }
}

namespace VisualProgramme.EventHandler
{
    public delegate void EventCallBack(EventBase eb);
}
