/*
 * A settings panel opened over the game. OpenMoSettingView saves Time.timeScale, sets it to 0,
 * instantiates the "MoSetting" resource and attaches this component to its child; DestroyView
 * restores the saved scale and destroys the root. Start wires buttons for the introduction view, a
 * support link fetched from a web service, more apps, the about panel, an update prompt and
 * closing, and shows the version and 3D activation state. Init supplies the store URLs used by the
 * update prompt. TestCERT accepts a server certificate when a chain can be built for it.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using UnityEngine;
using UnityEngine.UI;
using SimulateAcc;
using LitJson;
using UnityEngine.Networking;

public class TestCERT : CertificateHandler
{
	/// <summary>
	/// Returns true only when X509Chain.Build succeeds; certificate data that cannot be parsed
	/// throws CryptographicException and is rejected.
	/// </summary>
	protected override bool ValidateCertificate(byte[] certificateData)
	{
		try
		{
			X509Certificate2 certificate = new X509Certificate2(certificateData);
			X509Chain chain = new X509Chain();
			// Revocation is not checked, but Build still fails on other chain errors such as an
			// untrusted root.
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			return chain.Build(certificate);
		}
		catch (CryptographicException)
		{
			return false;
		}
	}
}

public class MoSetting : MonoBehaviour
{
    Button AbountBtn, ContactBtn, MoreBtn, MoBtn, Close;
    Transform more;
    Text ver;
    Text state;
    public static GameObject mainGo;
    public static string AppName, IosURL, AndroidURL;
    /// <summary>
    /// Static, so it holds the timeScale that was in force when a panel was last opened.
    /// </summary>
    static float lastTimeScale = 0;
    GameObject newGo;
    bool IsActive;
    //联系我们
    string url = "https://service.example/api/service/link";
    /// <summary>
    /// Stores the app name and both store URLs in statics that the version button reads.
    /// </summary>
    public static void Init(string appName, string iosURL, string androidURL)
    {
        AppName = appName;
        AndroidURL = androidURL;
        IosURL = iosURL;
    }
    public static void OpenMoSettingView()
    {
        // The current scale is saved before pausing so DestroyView can restore it; a game running
        // at 1 returns to 1 on close.
        lastTimeScale = Time.timeScale;
        Time.timeScale = 0;
        mainGo = Instantiate(Resources.Load("MoSetting")) as GameObject;
        mainGo.name = "MoSetting";
        // The component goes on the child "MoSetting", while mainGo keeps the root, so DestroyView
        // removes the whole prefab. Naming the root "MoSetting" lets IntroduceView and
        // ShowActivePanel find it with GameObject.Find.
        mainGo.transform.Find("MoSetting").gameObject.AddComponent<MoSetting>();
    }

    public static void DestroyView()
    {
        // The scale is restored even when mainGo is already gone.
        Time.timeScale = lastTimeScale;
        if (mainGo)
        {
            Object.DestroyImmediate(mainGo);
        }

    }

    void Awake()
    {
        // Awake runs before Start, so the "new" badge is hidden before Start decides whether an
        // update is needed.
        newGo = transform.Find("new").gameObject;
        newGo.SetActive(false);

    }
    // Start is called before the first frame update
    void Start()
    {
        AbountBtn = transform.Find("grid/AbountBtn").GetComponent<Button>();
        ContactBtn = transform.Find("grid/ContactBtn").GetComponent<Button>();
        MoreBtn = transform.Find("grid/MoreBtn").GetComponent<Button>();
        MoBtn = transform.Find("grid/MoBtn").GetComponent<Button>();
        more = transform.Find("more");
        Close = transform.Find("Close").GetComponent<Button>();


        AbountBtn.onClick.AddListener(() =>
        {
            IntroduceView.OpenView();
            Debug.Log("abount");
        });
        ContactBtn.onClick.AddListener(() =>
        {
            StartCoroutine(OpenServiceLink());
        });

        GetMoreAppURLMgr.RegisterMoreIcon(more.gameObject);
        MoreBtn.onClick.AddListener(() =>
        {
            GetMoreAppURLMgr.OpenURL_Save();
        });

        MoBtn.onClick.AddListener(() =>
        {
            AboutUsPanel.ShowAboutPanel();
            Debug.Log("MoBtn");
        });

        Close.onClick.AddListener(() =>
        {
            DestroyView();
        });
        ver = transform.Find("ver").GetComponent<Text>();
        state = transform.Find("state").GetComponent<Text>();

        // needUpdate is read once here; a later change does not show the badge.
        if (selsatra.StringEnum.needUpdate)
        {
            newGo.SetActive(true);
        }
        transform.Find("ver/VerBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            selsatra.CanvasPageBase<selsatra.TipsPage>.Instance.SetCommomTip(selsatra.TipType.AppUpdate, AndroidURL, IosURL);
        });

        SetVer(Application.version);
        // The label is set when the asynchronous answer arrives. Until then IsActive stays false,
        // so a click on the state button in that window opens the activation panel.
        selsatra.SystemNetwork.Get3DActive(null, isAct =>
        {
            IsActive = isAct;
            if (isAct)
            {
                SetActState("已激活");
                state.fontStyle = FontStyle.Normal;
                state.color = Color.gray;
            }
            else
            {
                SetActState("未激活");
                state.fontStyle = FontStyle.Bold;
                state.color = Color.blue;
            }
        });

        transform.Find("state/stateBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // An activated app only gets a fading tip; otherwise the activation panel opens.
            if (IsActive)
            {
                selsatra.CanvasPageBase<selsatra.TipsPage>.Instance.SetCommomTip(selsatra.TipType.Fade, "该应用已经激活");
            }
            else
            {
                ShowActivePanel();
            }
        });
    }
    /// <summary>
    /// Posts an empty form to get the support link. A failed request or a non-"0" code does nothing.
    /// </summary>
    IEnumerator OpenServiceLink()
    {
        WWWForm form = new WWWForm();
        using UnityWebRequest request = UnityWebRequest.Post(url, form);
        request.downloadHandler = new DownloadHandlerBuffer();
        yield return request.SendWebRequest();
        Debug.Log("request.downloadHandler.text" + request.downloadHandler.text);
        // An HTTP error status or a network failure is logged and ends the coroutine without
        // opening anything.
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.Log(request.error);
            yield break;
        }
        JsonData jsonObj = JsonMapper.ToObject(request.downloadHandler.text);
        string code = jsonObj["code"].ToString();
        // Only code "0" goes on to read data.link; any other code ends the coroutine silently.
        if (code == "0")
        {
            var link = jsonObj["data"]["link"];
            Debug.Log(link);
            ProductInfo gameDataInfo = GameData.GetGameDataInfo();
            // The product name from GameData is URL-encoded and appended to the returned link.
            string res = GetServiceURL(link.ToString(), gameDataInfo.productName);
            if (!string.IsNullOrEmpty(res))
            {
                Application.OpenURL(res);
            }
            else
            {
                Debug.LogError("url不能为空");
            }

            Debug.Log("ContactBtn" + res);
        }

    }
    public static string GetServiceURL(string service, string appName)
    {
        return service + HttpUtility.UrlEncode(appName);
    }
    public static void ShowActivePanel()
    {
        // Prefers the open settings panel as the parent and falls back to the first Canvas found,
        // for example when no panel is open.
        GameObject moSettingGo = GameObject.Find("MoSetting");
        if (!moSettingGo)
        {
            Canvas canvas = GameObject.FindObjectOfType<Canvas>();
            moSettingGo = canvas.gameObject;
        }
        ActivePanelUI.ShowActivePanel(moSettingGo.transform);
    }

    public void SetVer(string ver)
    {
        this.ver.text = ver;
    }

    public void SetActState(string text)
    {
        this.state.text = text;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
