/*
 * Drives boot, network setup, the splash, the mode chooser and the settings views through the
 * Engine helper, and checks what they show, store and send to the server. Helpers build only the
 * objects each view looks up by name. Tests then click through them and poll with Until, which
 * runs frames until a condition holds or the time limit passes. Static state in StringEnum,
 * SettingData, PlayerPrefs and private statics set through SetStatic carries over between steps,
 * so each step sets what it depends on first. Restart picks an app version and a backend, and
 * Engine.Reset begins a later launch within the same test.
 */
using selsatra;
using SimulateAcc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, network init, splash, chooser, quick settings, settings canvas, profile, avatar and notices: they load
/// views and talk to the backend stand-in.</summary>
public class BackendViewTests : BackendTest
{
    /// <summary>
    /// Returns whether the condition became true within the limit, 5 seconds by default. Callers
    /// wrap it in Assert.True so that a timeout fails the test.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds = 5) => Engine.RunUntil(condition, seconds);
    static GameObject Find(string path) => GameObject.Find(path);

    [Fact]
    public void BootOpensTheChooserOnFirstRunAndTheMainSceneOnceChosen()
    {
        // Clearing the private static isShow lets the splash appear again in this run.
        SetStatic(typeof(StartUpCanvas), "isShow", false);
        // mInfo starts null, so the token assertion below proves that boot fills it in.
        SettingData.mInfo = null;
        new GameObject("InitSetting").AddComponent<InitSetting>();
        // The 15-second limit covers the splash plus the network round trips before the chooser
        // scene loads.
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "L2Choose", 15));
        Engine.RunSeconds(1.1f);   // the 3D display SDK is set up once, a second after the splash
        // Assert.Single checks that the SDK is loaded and its API created exactly once, not once
        // per scene or frame.
        Assert.Single(AndroidDevice.Calls, c => c.Contains(".s3dLoad("));
        Assert.Single(AndroidDevice.Calls, c => c.Contains(".createGameApi("));
        Assert.Equal("阶梯跑酷", StringEnum.appDisplayName);
        Assert.Contains(Engine.Logs, l => l.Contains("\"active\":\"0\""));
        Assert.Equal(StringEnum.token, SettingData.mInfo.token);
        Assert.Equal("https://appmarket.example/android/game", MoSetting.AndroidURL);

        var token = StringEnum.token;
        // Storing mode 0 and accepted consent makes the next boot skip the chooser and go straight
        // to build index 2.
        PlayerPrefs.SetInt(Wait2LoadLobby.IS3DKEY, 0);
        PlayerPrefs.SetInt(PrivacyPolicy.IsAcceptKey, 1);
        Engine.Reset();   // a later launch: the token is stored, the uuid arrives a few frames after boot
        // Clearing token and uuid in memory shows that the second launch reads the stored token
        // back rather than reusing the old value.
        StringEnum.token = StringEnum.uuid = "";
        SettingData.mInfo = null;
        SetStatic(typeof(StartUpCanvas), "isShow", false);
        new GameObject("InitSetting").AddComponent<InitSetting>();
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == 2 && SettingData.mInfo != null, 15));
        Assert.Contains(Engine.Logs, l => l.Contains("\"active\":\"0\""));
        Assert.Equal(token, SettingData.mInfo.token);
    }

    [Fact]
    public void NetworkInitNamesTheProjectComparesTheVersionAndTurnsTheScreen()
    {
        // App version 0.9 against the backend's newer version must set needUpdate.
        Restart("0.9", Engine.Backend);
        SystemNetwork.Init("game", NetworkType.Formal);
        Assert.Equal("game", StringEnum.projectName);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<EventSystem>());
        Assert.NotNull(Find("PluginCanvas"));
        Assert.True(Until(() => StringEnum.needUpdate && StringEnum.appDisplayName == "阶梯跑酷"));
        // Init turns the screen to landscape, so the width exceeds the height.
        Assert.True(Screen.width > Screen.height);

        // For "quiet_Quiet" the display name is taken from the part after the underscore, "Quiet",
        // and the given colour is stored as the app colour.
        SystemNetwork.Init("quiet_Quiet", NetworkType.Formal, MyColor.浅绿);
        Engine.RunSeconds(1);
        Assert.Equal("Quiet", StringEnum.appDisplayName);
        Assert.Equal(MyColor.浅绿, StringEnum.appColor);
    }

    /// <summary>
    /// Resets isShow so the singleton shows again, then starts it with the end callback. It returns
    /// the instance so the caller can watch its page and buttons.
    /// </summary>
    StartUpCanvas Splash(string project, Action ended)
    {
        StringEnum.projectName = project;
        SetStatic(typeof(StartUpCanvas), "isShow", false);
        var splash = StartUpCanvas.Instance;
        splash.ShowStartUp(ended);
        return splash;
    }

    [Fact]
    public void SplashShowsTheImageWithASkipCountdownThenEnds()
    {
        int ended = 0;
        var splash = Splash("game", () => ended++);
        // The page reaching local zero means its slide-in has finished.
        Assert.True(Until(() => splash.page.transform.localPosition == Vector3.zero));
        Assert.NotNull(splash.ShowImg.texture);
        Assert.False(splash.logoPlayer.gameObject.activeSelf);
        // The countdown starts at 3 and drops by one each second, so after 2.05 s it reads 1.
        Assert.Equal("跳过 3", splash.SkipBtnTxt.text);
        Engine.RunSeconds(2.05f);
        Assert.Equal("跳过 1", splash.SkipBtnTxt.text);
        Assert.True(Until(() => ended == 1));
        Engine.RunFrames(2);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the splash
        // destroyed itself.
        Assert.True(splash == null);

        splash = Splash("game", () => ended++);
        Assert.True(Until(() => splash.page.transform.localPosition == Vector3.zero));
        // Clicking the image opens the project's link and ends the splash at once, which is the
        // callback's second call.
        Engine.Click(splash.ShowImg.gameObject);
        Assert.Equal("https://appmarket.example/game", Engine.OpenedURLs.Single());
        Assert.Equal(2, ended);
        Engine.RunFrames(2);
        Assert.True(splash == null);
        splash = Splash("game", () => ended++);
        Assert.True(Until(() => splash.page.transform.localPosition == Vector3.zero));
        // The skip button ends the splash straight away, without waiting for the countdown.
        Engine.Click(splash.transform.Find("Page/SkipBtn").gameObject);
        Assert.Equal(3, ended);
    }

    [Fact]
    public void SplashEndsAtOnceWhenStatusIsNotOneAndAfterSixSecondsWithoutData()
    {
        int ended = 0;
        // For project quiet the backend returns a status other than 1, so the splash ends within 2
        // seconds.
        var splash = Splash("quiet", () => ended++);
        Assert.True(Until(() => ended == 1, 2));
        Engine.RunFrames(2);
        Assert.True(splash == null);

        // With the backend closed no data ever arrives, yet the splash must still end by its own
        // timer.
        Restart("1.0", ClosedBackend);
        Splash("game", () => ended++);
        Engine.RunSeconds(6.5f);
        // At 6.5 s the second splash has not ended yet. The next line requires it to end within
        // the following second.
        Assert.Equal(1, ended);
        Assert.True(Until(() => ended == 2, 1));
        // The failed request must not leave an exception in the log.
        Assert.DoesNotContain(Engine.Logs, l => l.Contains("Exception"));
    }

    GameObject ChooserCanvas(out ChooseView view)
    {
        // uuid is the key that server.Activate marks as active later.
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var go = new GameObject("ChooseView", typeof(RectTransform));
        go.transform.SetParent(canvas.transform, false);
        // The view is built while inactive, so ChooseView starts only after BuyBtn, both buttons
        // and their mo texts exist and the button fields are set.
        go.SetActive(false);
        new GameObject("BuyBtn", typeof(Button)).transform.SetParent(go.transform, false);
        view = go.AddComponent<ChooseView>();
        foreach (var name in new[] { "3dBtn", "2dBtn" })
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Button));
            button.transform.SetParent(go.transform, false);
            new GameObject("mo", typeof(Text)).transform.SetParent(button.transform, false);
        }
        view._3dBtn = go.transform.Find("3dBtn").GetComponent<Button>();
        view._2dBtn = go.transform.Find("2dBtn").GetComponent<Button>();
        go.SetActive(true);
        return canvas;
    }

    [Fact]
    public void ChooserAsksActivationFor3DAndEntersOnceActivated()
    {
        var canvas = ChooserCanvas(out var view);
        Engine.Click(view._3dBtn);
        // Without activation, choosing 3D opens the activation panel, keeps the chooser up and
        // stores no mode.
        Assert.True(Until(() => canvas.GetComponentInChildren<ActivePanelUI>() != null));
        Assert.True(view.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey(Wait2LoadLobby.IS3DKEY));
        Engine.Click(view.transform.Find("BuyBtn").gameObject);
        Assert.NotNull(Find("AboutCanvas(Clone)"));
        view.CheckIsActive();
        Assert.True(Until(() => Find("DetectView(Clone)") != null));

        // Once the server marks this uuid active, the same click enters scene 2 in 3D mode.
        server.Activate(StringEnum.uuid);
        Engine.Click(view._3dBtn);
        Assert.True(Until(() => SceneManager.GetActiveScene().buildIndex == 2));
        Assert.True(SDKController.Is3DMode);
    }

    [Fact]
    public void Choosing2DStoresTheModeAndEnters()
    {
        ChooserCanvas(out var view);
        Engine.Click(view._2dBtn);
        // The -1 default tells a stored 0 apart from a missing key.
        Assert.Equal(0, PlayerPrefs.GetInt(Wait2LoadLobby.IS3DKEY, -1));
        Assert.False(view.gameObject.activeSelf);
        // The scene change completes on the next frame, not during the click.
        Engine.Frame();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void QuickSettingsPauseTheGameAndEachButtonDoesItsJob()
    {
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        StringEnum.needUpdate = true;
        StringEnum.appVersion = "1.0";
        // Clearing IsUpdate and currentURL makes the update tip and the more-apps lookup run fresh
        // in this test.
        SetStatic(typeof(MoreBtn), "IsUpdate", false);
        SetStatic(typeof(GetMoreAppURLMgr), "currentURL", null);
        MoSetting.Init("game", "https://appmarket.example/ios/game", "https://appmarket.example/android/game");
        var button = new GameObject("MoreBtn", typeof(RectTransform), typeof(Image), typeof(Button));
        ((RectTransform)button.transform).sizeDelta = new Vector2(240, 240);
        button.AddComponent<MoreBtn>();
        // On the 240 by 240 button the tip child gets a 0.4 scale.
        Assert.Equal(0.4f, button.transform.Find("tip").localScale.x, 3);
        Engine.RunSeconds(1.1f);
        var updateTip = Find("PluginCanvas/TipsPage/VerticalPanel/AppUpdateTip");
        Assert.NotNull(updateTip);
        updateTip.SetActive(false);
        // A second MoreBtn must not bring the hidden update tip back, so the tip is shown only
        // once and not once per button.
        new GameObject("MoreBtn2", typeof(RectTransform), typeof(Image), typeof(Button)).AddComponent<MoreBtn>();
        Engine.RunSeconds(1.1f);
        Assert.False(updateTip.activeSelf);

        Engine.Click(button);
        // Opening the settings pauses the game by setting timeScale to 0. Close restores it to 1.
        Assert.Equal(0f, Time.timeScale);
        Engine.Frame();
        // The panel appears a frame after the click, as a child also named MoSetting under a root
        // of the same name.
        var panel = Find("MoSetting").transform.Find("MoSetting");
        Assert.True(panel.Find("new").gameObject.activeSelf);
        var state = panel.Find("state").GetComponent<Text>();
        Assert.True(Until(() => state.text == "未激活"));
        Assert.Equal(Application.version, panel.Find("ver").GetComponent<Text>().text);
        Engine.Click(panel.Find("state/stateBtn").gameObject);
        Assert.NotNull(panel.root.GetComponentInChildren<ActivePanelUI>());
        Engine.Click(panel.Find("ver/VerBtn").gameObject);
        Assert.True(updateTip.activeSelf);
        Engine.Click(panel.Find("grid/AbountBtn").gameObject);
        Assert.NotNull(panel.root.Find("IntroduceView(Clone)"));
        Engine.Click(panel.Find("grid/MoBtn").gameObject);
        Assert.NotNull(Find("AboutCanvas(Clone)"));
        Engine.Click(panel.Find("grid/ContactBtn").gameObject);
        // The contact link carries the app name from MoSetting.Init, with the space encoded as +.
        Assert.True(Until(() => Engine.OpenedURLs.Contains("https://service.example/chat?app=Stair+Game")));
        // The more-apps entry appears only after the new link has been fetched.
        Assert.True(Until(() => panel.Find("more").gameObject.activeSelf));
        Engine.Click(panel.Find("grid/MoreBtn").gameObject);
        Assert.Equal("https://appmarket.example/new-app", Engine.OpenedURLs.Last());
        Engine.Click(panel.Find("Close").gameObject);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("MoSetting"));
    }

    /// <summary>
    /// token is registered once per test instance and reused. returned and exited record what the
    /// panel reports on return and on logout.
    /// </summary>
    string token;
    SettingReturnInfo returned;
    bool exited;

    GameObject SettingsCanvas(string project = "game", bool is3D = true)
    {
        StringEnum.uuid = SystemInfo.deviceUniqueIdentifier;
        // The ??= registers the account only on the first call, so a second canvas in the same
        // test signs in with the same token.
        token ??= Post("/api/sign/register", "username", Account, "password", Account).GetProperty("token").GetString();
        PlayerPrefs.SetString("Token", token);
        // InitSetting comes first because the panel's requests read the settings it stores.
        SettingManager.InitSetting(new SettingReceiveInfo("Stair Game", project, token, "svc-1", "https://appmarket.example/android/game", ""));
        SettingManager.LoadSettingPanel(r => returned = r, () => exited = true, is3D);
        return Find("SettingCanvas(Clone)");
    }

    [Fact]
    public void SettingsCanvasShowsNameVersionMoreAppsBackgroundAndActivation()
    {
        // Version 0.9 against the server's 1.0 shows the update button, the not-activated state
        // and the newer version.
        Restart("0.9", Engine.Backend);
        // Clearing the sprite forces the download that the Until below waits for.
        SettingData.mSettingBG = null;
        var ui = SettingsCanvas().GetComponent<SettingUIManager>();
        Assert.Equal("Stair Game", ui.mName.text);
        Assert.Equal("v0.9", ui.mVersion.text);
        Assert.True(ui.m3DBtn.activeSelf);
        Assert.True(Until(() => ui.mUpdateBtn.activeSelf && ui.mActiveFalse.activeSelf));
        Assert.Equal("v1.0", ui.mNowVersion.text);
        Assert.True(Until(() => SettingData.mSettingBG != null));
        Assert.False(SettingData.mIs3DActivation);

        // On the second canvas, the sprite downloaded by the first run is reused as the
        // background.
        Engine.Reset();
        ui = SettingsCanvas().GetComponent<SettingUIManager>();
        Assert.Same(SettingData.mSettingBG, ui.mSettingBG.sprite);
        Assert.True(ui.mTopUI_1.activeSelf);
        Assert.True(ui.mNewMoreApp.activeSelf);
        ui.OnMoreAppClick();
        Assert.Equal("https://appmarket.example/new-app", Engine.OpenedURLs.Last());
        Assert.False(ui.mNewMoreApp.activeSelf);
        ui.On2DModeClick();
        Assert.True(ui.mTips.activeSelf);
        // Clicking the 3D button switches to 2D, so the 2D button shows and the return below
        // reports is3D false.
        ui.On3DModeClick();
        Assert.True(ui.m2DBtn.activeSelf);
        ui.GetComponentInChildren<SettingMainPanelUI>().OnRetunrClick();
        Assert.False(returned.is3D);
    }

    [Fact]
    public void OffAndroidThe3DSwitchNeedsActivation()
    {
        // UNITY_PLATFORM makes the engine run as an iPhone, where turning 3D on must pass
        // activation.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
        Restart("1.0", Engine.Backend);
        var ui = SettingsCanvas(is3D: false).GetComponent<SettingUIManager>();
        Assert.True(Until(() => ui.mActiveFalse.activeSelf));
        ui.On2DModeClick();
        Assert.NotNull(ui.GetComponentInChildren<ActivePanelUI>());
        Assert.True(ui.m2DBtn.activeSelf);
        // After Set3DActive(true), the same switch goes through without the activation panel.
        ui.Set3DActive(true);
        ui.On2DModeClick();
        Assert.True(ui.m3DBtn.activeSelf);
    }

    [Fact]
    public void ProfileShowsTheUserChangesTheNameTakesFeedbackAndLogsOut()
    {
        var canvas = SettingsCanvas();
        var main = canvas.GetComponentInChildren<SettingMainPanelUI>();
        var tip = main.mSUM.mTip;
        Assert.True(Until(() => main.mUserName.text == Account && main.mUserIcon.sprite != null));
        main.OnModifyInfoClick();
        Assert.Equal(Account, main.mNameIF.text);
        main.OnSaveInfoClick();   // saved untouched: the shown name is sent back
        Assert.True(Until(() => tip.mText.text == "修改成功" && !main.mModifyInfoPanel.activeSelf));
        Assert.Equal(Account, main.mUserName.text);
        main.OnModifyInfoClick();
        main.mNameIF.text = "";
        main.OnSaveInfoClick();
        // An empty name is refused with the empty-name tip.
        Assert.True(Until(() => tip.mText.text == "昵称不能为空"));
        main.mNameIF.text = "Climber";
        main.OnSaveInfoClick();
        Assert.True(Until(() => main.mUserName.text == "Climber"));
        Assert.Equal("修改成功", tip.mText.text);
        Assert.False(main.mModifyInfoPanel.activeSelf);

        main.OnIdeaClick();
        main.mIdeaIF.text = "more stairs";
        // The counter shows the text length: "more stairs" has 11 characters.
        Assert.Equal("11", main.mFontCount.text);
        main.OnSubmitIdeaClick();
        Assert.True(Until(() => tip.mText.text == "提交成功" && !main.mIdeaPanel.activeSelf));
        Assert.Contains("more stairs", server.AccountState(Account).Suggestions);
        // The tip hides itself about two seconds after appearing.
        Engine.RunSeconds(2.1f);
        Assert.False(tip.gameObject.activeSelf);

        main.OnPrivacyPolicyClick();
        Assert.True(main.mPrivacyPolicyPanel.activeSelf);
        main.OnPrivacyPolicyReturnClick();
        Assert.False(main.mPrivacyPolicyPanel.activeSelf);
        main.OnServiceClick();
        // The service link ends with the service id given to SettingReceiveInfo.
        Assert.EndsWith("&wg=svc-1", Engine.OpenedURLs.Last());
        main.OnExitLoginClick();
        main.OnDetermineExitClick();
        Assert.True(exited);
        Engine.Frame();
        // After the logout is confirmed, the canvas is destroyed by the next frame.
        Assert.True(canvas == null);
    }

    [Fact]
    public void AvatarIsPickedShownAtCropSizeUploadedAndSet()
    {
        var photo = Path.Combine(DataPath, "photo.png");
        // A 2000 by 1000 PNG becomes the photo the picker returns through UNITY_PHOTO.
        File.WriteAllBytes(photo, new Texture2D(2000, 1000).EncodeToPNG());
        Environment.SetEnvironmentVariable("UNITY_PHOTO", photo);
        Restart("1.0", Engine.Backend);
        var main = SettingsCanvas().GetComponentInChildren<SettingMainPanelUI>();
        main.OnModifyIconClick();   // before the user info arrives nothing opens
        Assert.Null(main.mSUM.GetComponentInChildren<AndroidCamera>());
        Assert.True(Until(() => main.mUserIcon.sprite != null));
        main.OnModifyInfoClick();
        main.OnModifyIconClick();
        var camera = main.mSUM.GetComponentInChildren<AndroidCamera>();
        Assert.True(Until(() => camera.mCutImage.gameObject.activeSelf && camera.mCutImage.sprite != null));
        // The crop view is 1% larger than the photo on each side: 2000 × 1.01 = 2020 and 1000 ×
        // 1.01 = 1010.
        Assert.Equal(new Vector2(2020, 1010), camera.mCutPicTran.sizeDelta);

        var oss = Environment.GetEnvironmentVariable("OSS_FOLDER");
        var before = server.AccountState(Account).HeadPic;
        // A plain file at the path given as OSS_FOLDER makes storing under it fail.
        File.WriteAllText(Path.Combine(DataPath, "file"), "");
        Environment.SetEnvironmentVariable("OSS_FOLDER", Path.Combine(DataPath, "file"));   // the store fails
        camera.OnOkSelectClick();
        Engine.RunSeconds(1);
        // A failed upload keeps the camera open, hides its loading overlay and leaves the head
        // picture unchanged.
        Assert.False(camera == null || camera.mLoad.activeSelf);
        Assert.Equal(before, server.AccountState(Account).HeadPic);
        Environment.SetEnvironmentVariable("OSS_FOLDER", oss);
        camera.OnOkSelectClick();
        Assert.True(Until(() => camera == null));
        // The new icon is 1010 wide, the height of the crop view.
        Assert.Equal(1010f, main.mIconImage.sprite.rect.width);
        var head = server.AccountState(Account).HeadPic;
        // The stored head picture is a file URL that points to a file which exists.
        Assert.StartsWith("file://", head);
        Assert.True(File.Exists(new Uri(head).LocalPath));
    }

    [Fact]
    public void NoticesAreRebuiltFromTheServerAndOpenInDetail()
    {
        var canvas = SettingsCanvas();
        var main = canvas.GetComponentInChildren<SettingMainPanelUI>();
        main.OnSystemTipClick();
        var content = main.mSystemTipPanel.GetComponent<SystemTipPanel>().mContent;
        // The server holds two notices for project game.
        Assert.True(Until(() => content.childCount == 2));
        var item = content.GetChild(0).GetComponent<SystemTipItem>();
        Assert.Equal("欢迎", item.mName.text);
        Engine.Frame();
        item.OnDetailsClick();
        var details = canvas.GetComponentInChildren<DetailsPanel>();
        Assert.Equal("欢迎来到游戏", details.mContent.text);
        details.OnReturnClick();

        main.mSystemTipPanel.GetComponent<SystemTipPanel>().OnReturnClick();
        // Switching the project to quiet makes the list come back empty, and the earlier items are
        // removed rather than kept.
        SettingData.mUrlParameter = "quiet";
        main.OnSystemTipClick();
        Assert.True(Until(() => content.childCount == 0));
    }
}
