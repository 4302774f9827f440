/*
 * Opens the tips page, plugin canvas, about, activation and detect views through their own static
 * entry points and checks what they show, where they send the user and how they turn the screen.
 * The constructor presets SettingData and the StringEnum statics so the views run without a
 * backend. Tip looks a tip up under the vertical or horizontal panel according to the current
 * screen shape, and Landscape turns the screen and runs a frame so the size follows. Private
 * fields are read by reflection through Get, and clicks go through the test engine.
 */
using System.Reflection;
using selsatra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The views the scripts load with Resources.Load, loaded through the scripts' own code, with no backend.</summary>
public class ViewTests : GameTest
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public ViewTests()
    {
        SettingData.mInfo = new SettingReceiveInfo("App", "p", "t", "1", "https://a.apk", "https://i.app");
        StringEnum.needUpdate = false; StringEnum.uuid = ""; StringEnum.appDisplayName = "App";
        // isShow is static and would otherwise carry over from one test to the next.
        SetStatic(typeof(StartUpCanvas), "isShow", false);
    }

    static object Get(object o, string field) => o.GetType().GetField(field, Any).GetValue(o);
    static void Click(Component c, string path) => Engine.Click(c.transform.Find(path).gameObject);
    static void Landscape() { Screen.orientation = ScreenOrientation.LandscapeLeft; Engine.Frame(); }
    /// <summary>
    /// Portrait is judged by the screen size, not by Screen.orientation.
    /// </summary>
    static bool Portrait => Screen.width < Screen.height;
    static TipsPage Page => CanvasPageBase<TipsPage>.Instance;
    /// <summary>
    /// Passing portrait picks a panel explicitly, so a test can check the panel that is not in use.
    /// </summary>
    static GameObject Tip(string name, bool? portrait = null) =>
        Page.transform.Find(((portrait ?? Portrait) ? "VerticalPanel/" : "HorizontalPanel/") + name).gameObject;
    static Demo NewDemo() { var go = new GameObject("Demo"); go.SetActive(false); return go.AddComponent<Demo>(); }

    [Fact]
    public void TipsShowTheirMessages()
    {
        var demo = NewDemo();
        demo.TipTest("FadeTip");
        // FadeTip shows the message that TipTest passes for it.
        Assert.Equal("测试一下能不能用", Tip("FadeTip").GetComponent<FadeTip>().setText.text);
        demo.TipTest("Sure3DTip");
        Engine.Click(Tip("Sure3DTip/CloseBtn"));
        Assert.False(Tip("Sure3DTip").activeSelf);
        StringEnum.appDisplayName = "MyApp";
        demo.TipTest("PrivacyPolicyTip");
        // The privacy tip text includes the current appDisplayName.
        Assert.Equal("欢迎使用MyApp", Tip("PrivacyPolicyTip/Text").GetComponent<Text>().text);
        StringEnum.needUpdate = true; StringEnum.appVersion = "2.0";
        demo.TipTest("AppUpdateTip");
        // Showing the update tip sets both app store paths, and the version is shown with a
        // leading v.
        Assert.Equal(("https://www.baidu.com", "https://www.baidu.com?1"), (StringURL.androidAppPath, StringURL.iosAppPath));
        Assert.Equal("v2.0", Tip("AppUpdateTip").GetComponent<AppUpdateTip>().VersionTxt.text);
        Engine.Click(Tip("AppUpdateTip/JumpBtn"));
        Assert.Contains("https://www.baidu.com", Engine.OpenedURLs);
        Engine.Click(Tip("AppUpdateTip/CloseBtn"));
        StringEnum.needUpdate = false;
        demo.TipTest("AppUpdateTip");
        // Without the update flag the update tip stays hidden, and a fade tip shows a no-update
        // message instead.
        Assert.False(Tip("AppUpdateTip").activeSelf);
        Assert.Equal("无更新", Tip("FadeTip").GetComponent<FadeTip>().setText.text);

        // After the platform is set and the engine reset, the jump button opens only the second
        // path.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
        Engine.Reset();
        StringEnum.needUpdate = true;
        NewDemo().TipTest("AppUpdateTip");
        Engine.Click(Tip("AppUpdateTip/JumpBtn"));
        Assert.Equal("https://www.baidu.com?1", Engine.OpenedURLs.Single());
    }

    [Fact]
    public void ActivityTipTurnsToPortraitAndBack()
    {
        Landscape();
        NewDemo().TipTest("Is3DActiveTip");
        Click(Page, "HorizontalPanel/Is3DActiveTip/BuyBtn");
        var show = Tip("Buy3DShowTip", true);
        // Buying turns the screen to portrait before the show tip appears, and the landscape tip
        // is closed.
        Assert.True(Engine.RunUntil(() => show.activeSelf, 5));
        Assert.True(Portrait);
        Assert.False(Tip("Is3DActiveTip", false).activeSelf);
        Engine.RunSeconds(2.5f);
        // After 2.5 seconds the show tip's timeNum has reached 2.
        Assert.Equal(2, Get(show.GetComponent<Buy3DShowTip>(), "timeNum"));
        Click(show.transform, "ReturnBtn");
        Assert.True(Engine.RunUntil(() => !show.activeSelf, 5));
        Assert.False(Portrait);
    }

    [Fact]
    public void PluginCanvasScalesTurnsAndGetsTheDevice()
    {
        var canvas = PluginCanvas.Instance;
        // matchWidthOrHeight is 0 in portrait and 1 after turning to landscape. CannotClick stays
        // on only while the turn is under way.
        Assert.Equal(0, canvas.scaler.matchWidthOrHeight);
        bool turned = false;
        canvas.ScreenTurn(ScreenOrientation.LandscapeLeft, () => turned = true);
        Assert.True(canvas.CannotClick.activeSelf);
        Assert.True(Engine.RunUntil(() => turned, 5));
        Assert.Equal(1, canvas.scaler.matchWidthOrHeight);
        Assert.False(canvas.CannotClick.activeSelf);
        Assert.True(Engine.RunUntil(() => StringEnum.uuid != "", 5));
        // The uuid arrives after a delay, once the device calls have run, and equals the device's
        // unique identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, StringEnum.uuid);
        Assert.Contains("com.example.tools.Util.GetUUID(android.app.Activity)", AndroidDevice.Calls); // after the permission checks
    }

    [Fact]
    public void AboutPanelTurnsToPortraitAndCountsTime()
    {
        Landscape();
        SettingData.mInfo = null;   // no network at boot, so the settings were never set up
        Time.timeScale = 0;         // opened from the quick settings, which pause the game
        AboutUsPanel.ShowAboutPanel();
        var about = UnityEngine.Object.FindObjectOfType<AboutUsPanel>();
        Engine.RunSeconds(2);
        Assert.True(Portrait);
        // The clock advances about 2 seconds while timeScale is 0, so it counts unscaled time.
        Assert.InRange((float)Get(about, "mTime"), 1.9f, 2.1f);
        Click(about, "ReturnBtn");
        Engine.Frame();
        // Return destroys the panel, which Unity's null check reports as null, and turns the
        // screen back to landscape.
        Assert.True(about == null);
        Assert.False(Portrait);
    }

    [Fact]
    public void ActivationPromptsOpenAndClose()
    {
        new GameObject("Canvas").AddComponent<Canvas>();
        MoSetting.ShowActivePanel();
        var panel = UnityEngine.Object.FindObjectOfType<ActivePanelUI>();
        Click(panel, "DownloadBtn");
        Assert.Contains("https://apps.apple.com/cn/app/3d%E9%A5%AD/id1442423874", Engine.OpenedURLs);
        Click(panel, "AboutBtn");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AboutUsPanel>());
        Click(panel, "ReturnBtn");
        Engine.Frame();
        Assert.True(panel == null);
        foreach (var button in new[] { "Know", "Download" })
        {
            DetectView.OpenView();
            Engine.Frame();
            var view = GameObject.Find("DetectView(Clone)");
            Click(view.transform, "DetectView/" + button);
            Assert.True(view == null);
        }
        // In total, two URLs are opened across the activation panel and the two detect views.
        Assert.Equal(2, Engine.OpenedURLs.Count);
        PlayerPrefs.SetInt("is3DActive", 1);
        MoSetting.OpenMoSettingView();
        Engine.Frame();
        // AbountBtn is the button's name in the view as it stands.
        Engine.Click(GameObject.Find("MoSetting/MoSetting/grid/AbountBtn"));
        Engine.Frame();
        var intro = GameObject.Find("IntroduceView(Clone)");
        Click(intro.transform, "BackBtn");
        Engine.Frame();
        Assert.True(intro == null);
        Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TipPanelFollowsTheScreenAndAPlainTipIsOnlyActivated()
    {
        // The text argument is not used for this tip type, and only the panel matching the screen
        // shape is switched on.
        Page.SetCommomTip(TipType.Sure3D, "ignored");
        Assert.True(Tip("Sure3DTip", true).activeSelf);
        Assert.False(Tip("Sure3DTip", false).activeSelf);
        Landscape();
        Page.SetCommomTip(TipType.Sure3D);
        Assert.True(Tip("Sure3DTip", false).activeSelf);
        // Turning to landscape also sets the plugin canvas scaler to match height.
        Assert.Equal(1, PluginCanvas.Instance.scaler.matchWidthOrHeight);
    }

    [Fact]
    public void FadeTipShowsFadesAndHidesOnUnscaledTime()
    {
        Time.timeScale = 0;
        Page.SetCommomTip(TipType.Fade, "hi");
        var fade = Tip("FadeTip").GetComponent<FadeTip>();
        Engine.RunFrames(20);
        // With timeScale at 0 the tip still runs: after 20 frames it is shown at half alpha, 10
        // frames later it is fading, and by 55 frames it is hidden.
        Assert.Equal((true, 0.5f), (fade.gameObject.activeSelf, fade.mImage.color.a));
        Engine.RunFrames(10);
        Assert.True(fade.gameObject.activeSelf);
        Assert.True(fade.mImage.color.a < 0.5f && fade.setText.color.a < 1f);
        Engine.RunFrames(25);
        Assert.False(fade.gameObject.activeSelf);
    }

    [Fact]
    public void AboutPanelKeepsPortraitWhenOpenedInPortrait()
    {
        AboutUsPanel.ShowAboutPanel();
        Engine.Frame();
        Click(UnityEngine.Object.FindObjectOfType<AboutUsPanel>(), "ReturnBtn");
        Engine.Frame();
        // Opened in portrait, the about panel returns to portrait on close instead of switching to
        // landscape.
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.True(Portrait);
    }
}
