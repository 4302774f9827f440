/*
 * Sends the settings panels' requests to the backend and handles the two replies that are kept on
 * the device. Every call goes through Post, which adds the project to the JSON body, appends the
 * path to the base URL and passes the current token to HttpHelper. GetSettingBG downloads a
 * background with status 1 as a texture in a coroutine and stores it as a sprite in SettingData.
 * GetMoreApp saves a newly seen more-apps link in PlayerPrefs. The remaining requests pass their
 * reply unchanged to the caller's callback.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using VisualProgramme;
using VisualProgramme.EventHandler;

/// <summary>
/// Requests of the settings panels: each posts JSON to SettingData.mUrl + a path, with the project of
/// SettingData.mUrlParameter and the token of SettingData.mInfo, when InitSetting has set it.
/// </summary>
public class SettingHttpRequest
{
    public static SettingHttpRequest Instance { get; } = new SettingHttpRequest();

    void Post(EventCallBack callback, string path, JsonData data)
    {
        // The project field is written last, so it overwrites any project key the caller put into
        // data.
        data["project"] = SettingData.mUrlParameter;
        // The ?. sends a null token while mInfo is unset, so requests made before setup don't
        // throw here.
        HttpHelper.Instance.HttpPost(callback, SettingData.mUrl + path, SettingData.mInfo?.token, data.ToJson());
    }

    //设置界面背景图，状态为1时下载
    public void GetSettingBG()
    {
        Post(eb =>
        {
            HttpPack pack = (HttpPack)eb.eventValue;
            if (pack.result.code == 0)
            {
                SettingBGResult bg = JsonMapper.ToObject<SettingBGResult>(pack.result.data);
                // Only status 1 starts a download. Any other status leaves the current background
                // sprite as it is.
                if (bg.status == 1)
                {
                    // This class is not a MonoBehaviour, so the coroutine is hosted on
                    // HttpHelper's instance.
                    HttpHelper.Instance.StartCoroutine(DownSettingBG(bg.img));
                }
            }
        }, "setting/bg", new JsonData());
    }

    IEnumerator DownSettingBG(string url)
    {
        UnityWebRequest wr = new UnityWebRequest(url);
        DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
        wr.downloadHandler = texDl;
        yield return wr.SendWebRequest();
        // On a network error or an empty texture nothing is assigned, and mSettingBG keeps its
        // earlier value.
        if (!wr.isNetworkError && texDl.texture != null)
        {
            Texture2D t2d = texDl.texture;
            // The rect covers the whole texture, for example 0,0 to 1080,1920, and the 0.5,0.5
            // pivot centres the sprite.
            SettingData.mSettingBG = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
        }
    }

    //更多应用：新的链接存下来，并标记为可跳转
    public void GetMoreApp()
    {
        Post(eb =>
        {
            HttpPack pack = (HttpPack)eb.eventValue;
            if (pack.result.code == 0)
            {
                MoreAppResult more = JsonMapper.ToObject<MoreAppResult>(pack.result.data);
                // A link is stored only when it is non-empty and differs from the saved one. A
                // repeated reply with the same link therefore doesn't reset the flag below.
                if (!string.IsNullOrEmpty(more.link) && more.link != PlayerPrefs.GetString(SettingData.NewAPPUrlKey))
                {
                    PlayerPrefs.SetString(SettingData.NewAPPUrlKey, more.link);
                    // The flag is reset to 0 each time a different link is saved.
                    PlayerPrefs.SetInt(SettingData.IsCanNewAPPKey, 0);
                }
            }
        }, "more/app", new JsonData());
    }

    public void GetVersion(EventCallBack callback, string version)
    {
        JsonData data = new JsonData();
        data["version"] = version;
        Post(callback, "version/query", data);
    }

    public void GetUserInfo(EventCallBack callback)
    {
        Post(callback, "person/userinfo", new JsonData());
    }

    public void ModifyName(EventCallBack callback, string name)
    {
        JsonData data = new JsonData();
        data["nickname"] = name;
        // Name and icon use the same endpoint, and each request sends only its own field.
        Post(callback, "person/modify", data);
    }

    public void ModifyIcon(EventCallBack callback, string url)
    {
        JsonData data = new JsonData();
        data["head_pic"] = url;
        Post(callback, "person/modify", data);
    }

    public void SubmitSuggest(EventCallBack callback, string content)
    {
        JsonData data = new JsonData();
        data["content"] = content;
        Post(callback, "suggest/add", data);
    }

    public void GetSystemTipsInfo(EventCallBack callback)
    {
        Post(callback, "notice/list", new JsonData());
    }

    //关于界面停留时长，单位秒
    public void VisitsAboutPanel(EventCallBack callback, int seconds)
    {
        JsonData data = new JsonData();
        data["page"] = "about";
        data["time"] = seconds;
        Post(callback, "page/inc", data);
    }
}
