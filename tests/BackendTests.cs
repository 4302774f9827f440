using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using selsatra;
using SimpleUIFrame;
using SimulateAcc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tests that talk to the backend stand-in, started once on a free loopback port; a new device per test.</summary>
public abstract class BackendTest : GameTest
{
    /// <summary>
    /// One server for all tests. Its port is found by binding port 0 and releasing it, then handed
    /// to the server.
    /// </summary>
    protected static readonly AppServer.Server server = StartServer();
    static readonly HttpClient http = new HttpClient();

    static AppServer.Server StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new AppServer.Server(port);
    }

    /// <summary>
    /// Every test gets a new device id, so Account differs per test.
    /// </summary>
    protected BackendTest() => Restart("1.0", server.BaseUrl);

    /// <summary>A fresh engine on this test's device, app version and backend address.</summary>
    protected void Restart(string version, string backend)
    {
        Environment.SetEnvironmentVariable("UNITY_BACKEND", backend);
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", version);
        Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", Guid.NewGuid().ToString("N"));
        Engine.Reset();
        // The cached token is cleared, as in a new process.
        SetStatic(typeof(SimulateAcc2GetToken), "token", "");
        StringEnum.token = "";
        StringEnum.is3DActive = StringEnum.needUpdate = false;
        StringEnum.nowType = NetworkType.Formal;
    }

    /// <summary>The test's own call to the backend (form fields), giving the reply's data.</summary>
    protected static JsonElement Post(string path, params string[] fields)
    {
        // Fields are read as name/value pairs; an odd trailing field is dropped by the integer
        // halving.
        var form = new FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2).Select(i => new KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1])));
        var reply = http.PostAsync(server.BaseUrl + path, form).Result.Content.ReadAsStringAsync().Result;
        // Clone keeps the element usable apart from the parsed document.
        return JsonDocument.Parse(reply).RootElement.GetProperty("data").Clone();
    }

    /// <summary>
    /// "game1" plus the first 7 characters of the device id, which Restart sets to a 32-character
    /// hex Guid.
    /// </summary>
    protected static string Account => "game1" + SystemInfo.deviceUniqueIdentifier.Substring(0, 7);
}

public class BackendTests : BackendTest
{
    /// <summary>
    /// null means no answer came within 5 s.
    /// </summary>
    bool? Activation()
    {
        bool? answer = null;
        SystemNetwork.Get3DActive(null, a => answer = a);
        Engine.RunUntil(() => answer != null, 5);
        return answer;
    }

    [Fact]
    public void ActivationRegistersTheDeviceThenAsksTheServer()
    {
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        Assert.False(Activation());
        // Registration stores a 32-character token.
        Assert.Equal(32, PlayerPrefs.GetString("Token").Length);
        Assert.Equal(PlayerPrefs.GetString("Token"), StringEnum.token);

        server.Activate(StringEnum.uuid);
        Assert.True(Activation());
        Assert.Equal(1, PlayerPrefs.GetInt("is3DActive"));
        Engine.Reset();   // a stored activation answers at once, with no request
        bool? stored = null;
        SystemNetwork.Get3DActive(null, a => stored = a);
        Assert.True(stored);
    }

    [Fact]
    public void AnExistingAccountLogsInAndAWrongPasswordGivesNoAnswer()
    {
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        var token = Post("/api/sign/register", "username", Account, "password", Account).GetProperty("token").GetString();
        Assert.False(Activation());
        Assert.Equal(token, PlayerPrefs.GetString("Token"));

        // A new device gives a new Account. Registering it here with another password makes the
        // game's own login, which uses the account name as password as at 455, fail.
        Restart("1.0", Engine.Backend);
        PlayerPrefs.DeleteAll();
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        Post("/api/sign/register", "username", Account, "password", "another");
        Assert.Null(Activation());
        Assert.Contains(Engine.Logs, l => l.Contains("账号或密码错误"));
        // A failed login stores an empty token.
        Assert.Equal("", PlayerPrefs.GetString("Token", "none"));
    }

    [Fact]
    public void WithoutTheNetworkNoAnswerComes()
    {
        Restart("1.0", ClosedBackend);
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        Assert.Null(Activation());
        var badge = new GameObject("badge");
        SetStatic(typeof(GetMoreAppURLMgr), "currentURL", null);
        GetMoreAppURLMgr.RegisterMoreIcon(badge);
        Engine.RunSeconds(1);
        // With no connection, the badge stays hidden.
        Assert.False(badge.activeSelf);
        Assert.Contains(Engine.Logs, l => l.Contains("Cannot connect to destination host"));
    }

    [Fact]
    public void MoreAppsBadgeShowsUntilTheLinkIsOpened()
    {
        // Cleared so the link is fetched again.
        SetStatic(typeof(GetMoreAppURLMgr), "currentURL", null);
        var badge = new GameObject("badge");
        GetMoreAppURLMgr.RegisterMoreIcon(badge);
        Assert.False(badge.activeSelf);
        Assert.True(Engine.RunUntil(() => badge.activeSelf, 5));

        GetMoreAppURLMgr.OpenURL_Save();
        Assert.Equal("https://appmarket.example/new-app", Engine.OpenedURLs.Last());
        // Regaining focus after opening the link hides the badge. The next open goes to a
        // different, fixed address.
        Engine.ApplicationFocus(true);
        Assert.True(Engine.RunUntil(() => !badge.activeSelf, 5));
        GetMoreAppURLMgr.OpenURL_Save();
        Assert.Equal("https://appmarket.solnebex.net/", Engine.OpenedURLs.Last());
    }

    VersionController VersionPrompt()
    {
        var controller = Make<VersionController>();
        controller.mNowVersion = Make<Text>("Version");
        controller.mUpdatePanel = new GameObject("UpdatePanel");
        controller.mUpdatePanel.SetActive(false);
        SettingData.mUrlParameter = "game";
        controller.GetVersion(Application.version);
        return controller;
    }

    [Fact]
    public void AnOutdatedVersionShowsTheUpdatePanelAfterThreeSecondsAtMostThreeTimes()
    {
        Restart("0.9", Engine.Backend);
        // Two prompts already shown; this third one raises the count to 3, after which no prompt
        // appears.
        PlayerPrefs.SetInt("Tip", 2);
        var prompt = VersionPrompt();
        // The panel appears between 2.5 and 4.5 s, which pins a delay of about three seconds.
        Engine.RunSeconds(2.5f);
        Assert.False(prompt.mUpdatePanel.activeSelf);
        Assert.True(Engine.RunUntil(() => prompt.mUpdatePanel.activeSelf, 2));
        Assert.Equal("v1.0", prompt.mNowVersion.text);
        Assert.Equal(3, PlayerPrefs.GetInt("Tip"));

        prompt = VersionPrompt();
        Engine.RunSeconds(4);
        Assert.False(prompt.mUpdatePanel.activeSelf);
    }

    [Fact]
    public void ACurrentVersionResetsThePromptCount()
    {
        // A current version resets the count to 0 and never shows the panel.
        PlayerPrefs.SetInt("Tip", 3);
        var prompt = VersionPrompt();
        Assert.True(Engine.RunUntil(() => PlayerPrefs.GetInt("Tip") == 0, 5));
        Engine.RunSeconds(4);
        Assert.False(prompt.mUpdatePanel.activeSelf);
    }

    [Fact]
    public void RemoteSwitchIsReadThenAnalyticsStartAndReportTheLifeCycle()
    {
        Umeng.Analytics.Calls.Clear();
        // Set true so that reading the remote switch can be seen turning it false.
        Wait2LoadLobby.IsClose = true;
        Make<Wait2LoadLobby>();
        Make<UmengAndroidLifeCycleCallBack>();
        Assert.True(Engine.RunUntil(() => Umeng.Analytics.Calls.Count > 0, 5));
        Assert.False(Wait2LoadLobby.IsClose);
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Application.Quit();
        Engine.Frame();
        // Order matters: start and log setup, then pause, resume and kill.
        Assert.Equal(new[] { "StartWithAppKeyAndChannelId(analytics-key-game,Umeng)", "SetLogEnabled(True)", "onPause()", "onResume()", "onKillProcess()" }, Umeng.Analytics.Calls);
    }
}
