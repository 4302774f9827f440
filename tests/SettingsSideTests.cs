/*
 * Exercises the settings side's standalone scripts through the Engine helper, without loading
 * views or calling the backend. Each test builds only the objects a script finds by name or field.
 * Scripts are often created inactive first, so their startup code runs after the fields are set.
 * Tests then drive frames, clicks and touches and check transforms, PlayerPrefs, recorded device
 * calls and opened links. UI gives every object it makes a RectTransform, and PinchImage, Garage
 * and Policy build the small trees their tests share.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>The settings side's scripts that need neither views nor the backend: privacy consent, 2D/3D toggle, intro
/// video, OSS upload, pinch zoom, garage controls, exit buttons and the small helpers.</summary>
public class SettingsSideTests : GameTest
{
    static GameObject UI(string name, Transform parent = null, params Type[] components)
    {
        // RectTransform is appended to every component list, so UI code always finds one.
        var go = new GameObject(name, components.Append(typeof(RectTransform)).ToArray());
        // Passing false keeps local values rather than the world position when parenting.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void ModeToggleRestoresStoredModeAndAsksActivationOnlyFor3D()
    {
        // Clearing the private static MoveDown event removes handlers left by earlier tests.
        SetStatic(typeof(Heaven_Stair.UIManager), "MoveDown", null);
        PlayerPrefs.SetInt(Wait2LoadLobby.IS3DKEY, 1);
        var top = UI("Top");
        var go = UI("Toggle", top.transform, typeof(Image), typeof(Button));
        var label = UI("Label", go.transform, typeof(Text));
        go.SetActive(false);
        // The label is assigned while the object is inactive, so the toggle's startup already sees
        // it.
        go.AddComponent<_3DModeToggle>().text = label.GetComponent<Text>();
        go.SetActive(true);
        // A stored mode of 1 restores 3D on enable and shows the 3D sprite.
        Assert.True(SDKController.Is3DMode);
        Assert.Same(Resources.Load<Sprite>("3D"), go.GetComponent<Image>().sprite);

        Engine.Click(go);   // to 2D: no activation asked (it would wait on the network here)
        Assert.Equal(0, PlayerPrefs.GetInt(Wait2LoadLobby.IS3DKEY));
        Assert.Same(Resources.Load<Sprite>("2D"), go.GetComponent<Image>().sprite);
        // The recorded device call shows the SDK was switched to 2D.
        Assert.Contains("com.vstar3d.S3DApi.S3DApi.switch3D(False)", AndroidDevice.Calls);

        PlayerPrefs.SetInt("is3DActive", 1);   // an activation stored earlier answers at once
        Engine.Click(go);
        Assert.True(SDKController.Is3DMode);

        _3DModeToggle.MoveDown(true);
        _3DModeToggle.MoveDown(false);
        // A true call followed by a false call leaves the parent at -80. The true call further
        // down takes it to -160, so each true call lowers it by 80.
        Assert.Equal(-80f, top.transform.position.y);
        Engine.RunSeconds(4.9f);
        // The label stays visible for about five seconds: it is still shown at 4.9 s and hidden by
        // 5.1 s.
        Assert.True(label.activeSelf);
        Engine.RunSeconds(0.2f);
        Assert.False(label.activeSelf);

        go.SetActive(false);   // enabled again, the game's MoveDown event still moves the parent once
        go.SetActive(true);
        var moveDown = typeof(Heaven_Stair.UIManager).GetField("MoveDown", BindingFlags.Static | BindingFlags.NonPublic);
        ((Action<bool>)moveDown.GetValue(null))(true);
        Assert.Equal(-160f, top.transform.position.y);
        UnityEngine.Object.DestroyImmediate(go);
        // Destroying the toggle removes its handler, which leaves the event null.
        Assert.Null(moveDown.GetValue(null));
    }

    [Fact]
    public void OssUploadStoresObjectsAndSignsTheirAddress()
    {
        var file = Path.Combine(DataPath, "icon.png");
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        string url = AliyOss.UpLoadData("Icons/a.png", file);
        // The query is cut from the signed URL and its path is read from disk, so the stored bytes
        // match the input.
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(new Uri(url.Split('?')[0]).LocalPath));
        url = AliyOss.UpLoadData("Icons/b.png", new byte[] { 4, 5 });
        Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(new Uri(url.Split('?')[0]).LocalPath));
        AliyOss.Upload("Icons/c.png", file);
        AliyOss.AliyunOssIma("Icons/d.png", file);
        AliyOss.GetObject("Icons/d.png", out url);
        Assert.NotEmpty(url);

        // A missing object or an unreadable source file yields an empty string, not an exception.
        AliyOss.GetObject("Icons/missing.png", out url);
        Assert.Equal("", url);
        Assert.Equal("", AliyOss.UpLoadData("Icons/e.png", Path.Combine(DataPath, "no-such-file")));
    }

    /// <summary>
    /// Puts an image inside a ScrollRect viewport, runs one frame for setup, then presses the
    /// pointer on it so its touches are tracked.
    /// </summary>
    UIDragAndZoom PinchImage(out ScrollRect scroll)
    {
        var viewport = UI("Viewport", null, typeof(ScrollRect));
        scroll = viewport.GetComponent<ScrollRect>();
        var zoom = UI("Image", viewport.transform).AddComponent<UIDragAndZoom>();
        zoom.mScrollRect = scroll;
        zoom.mViewport = viewport.transform;
        Engine.Frame();
        Engine.PointerDown(zoom.gameObject);
        return zoom;
    }

    /// <summary>
    /// Sets two touches at height 1000 with ids 0 and 1. The arguments give their x positions.
    /// </summary>
    static void Fingers(float left, float right, TouchPhase phase) =>
        Engine.SetTouches(new Touch(new Vector2(left, 1000), phase), new Touch(new Vector2(right, 1000), phase, 1));

    [Fact]
    public void PinchZoomsAboutTheMidpointAndOneFingerScrollsAgain()
    {
        var zoom = PinchImage(out var scroll);
        Fingers(400, 600, TouchPhase.Began);
        Engine.Frame();
        // With two fingers down, scrolling is turned off so the pinch doesn't also drag the image.
        Assert.False(scroll.enabled);
        Fingers(250, 750, TouchPhase.Moved);   // 200 apart, then 500: scale + 300/300
        Engine.Frame();
        var rect = (RectTransform)zoom.transform;
        Assert.Equal(2f, rect.localScale.x, 3);
        // The pivot moves to the fingers' midpoint, 500,1000, with each coordinate divided by 800
        // and 0.5 added: 1.125 and 1.75.
        Assert.Equal(new Vector2(500f / 800 + 0.5f, 1000f / 800 + 0.5f), rect.pivot);

        // Going back to one finger turns the ScrollRect on again.
        Engine.SetTouches(new Touch(new Vector2(500, 1000), TouchPhase.Moved));
        Engine.Frame();
        Assert.True(scroll.enabled);
    }

    [Fact]
    public void PinchScaleStaysBetweenOneAndTen()
    {
        var zoom = PinchImage(out _);
        Fingers(400, 600, TouchPhase.Began);
        Engine.Frame();
        // A 5000-unit spread would push the scale far past 10, so it is clamped at 10.
        Fingers(0, 5000, TouchPhase.Moved);
        Engine.Frame();
        Assert.Equal(10f, zoom.transform.localScale.x);
        // Fingers 2 units apart would shrink it below 1, so it is clamped at 1.
        Fingers(2499, 2501, TouchPhase.Moved);
        Engine.Frame();
        Assert.Equal(1f, zoom.transform.localScale.x);
    }

    /// <summary>
    /// The MainCamera and Player tags let the view find the camera and the car. The camera starts
    /// at z -10.
    /// </summary>
    static (ControllView view, CarRotate car) Garage()
    {
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1, -10);
        var car = Make<CarRotate>("Car");
        car.tag = "Player";
        car.gameObject.AddComponent<Rigidbody>();
        var view = Make<ControllView>();
        UI("Toggle", view.transform, typeof(Toggle));
        UI("Slider", view.transform, typeof(Slider));
        UI("ScaleSlider", view.transform, typeof(Slider));
        Engine.Frame();
        return (view, car);
    }

    [Fact]
    public void GarageControlsScaleFreezeAndTurnTheCar()
    {
        // Loading the Garage scene turns on freezing and turning. The next test runs outside this
        // scene.
        SceneManager.LoadScene("Garage");
        Engine.Frame();
        var (view, car) = Garage();
        view.transform.Find("ScaleSlider").GetComponent<Slider>().value = 0.5f;
        // The scale slider sets a uniform scale directly.
        Assert.Equal(Vector3.one * 0.5f, car.transform.localScale);
        view.transform.Find("Slider").GetComponent<Slider>().value = 0.5f;
        // At 0.5 the slider sets the target camera position to z -5, half of the camera's starting
        // -10.
        Assert.Equal(new Vector3(0, 1, -5), view.nextPos);
        Assert.Equal(RigidbodyConstraints.FreezeAll, car.GetComponent<Rigidbody>().constraints);
        Assert.NotEqual(0f, car.transform.eulerAngles.y);

        // Switching the toggle off disables the car's rotation, so its angle stays fixed over five
        // frames.
        view.transform.Find("Toggle").GetComponent<Toggle>().isOn = false;
        var turned = car.transform.eulerAngles.y;
        Engine.RunFrames(5);
        Assert.False(car.enabled);
        Assert.Equal(turned, car.transform.eulerAngles.y);
    }

    [Fact]
    public void OutsideTheGarageTheCarNeitherFreezesNorTurns()
    {
        var (view, car) = Garage();
        view.transform.Find("Slider").GetComponent<Slider>().value = 0.5f;
        Engine.RunFrames(5);
        // Outside the Garage scene the Rigidbody keeps no constraints and the car does not turn.
        Assert.Equal(RigidbodyConstraints.None, car.GetComponent<Rigidbody>().constraints);
        Assert.Equal(0f, car.transform.eulerAngles.y);
    }

    [Fact]
    public void ExitButtonsRecordTheSceneDestroyPoolsAndQuit()
    {
        int destroyed = 0;
        // PoolsManager.Destroy is a replaceable delegate, counted here to prove the exit button
        // calls it.
        LightDev.Pool.PoolsManager.Destroy = () => destroyed++;
        var exit = new GameObject("Exit", typeof(Button)).AddComponent<ExitBtn>();
        var quit = new GameObject("Quit", typeof(Button)).AddComponent<ExitGame>();
        Engine.Frame();
        Engine.Click(exit.gameObject);
        // ExitBtn records the active scene's name, Start here.
        Assert.Equal("Start", ExitBtn.CurrentSceneName);
        Assert.Equal(1, destroyed);
        // With Destroy null, a second click must still not throw.
        LightDev.Pool.PoolsManager.Destroy = null;
        Engine.Click(exit.gameObject);
        Engine.Click(quit.gameObject);
        Assert.True(Engine.QuitRequested);
        Assert.DoesNotContain(Engine.Logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void ScreenHelpersSizeTheVideoAndShowTheResolution()
    {
        var video = UI("Video").AddComponent<VideoImageSizeControll>();
        ((RectTransform)video.transform).sizeDelta = new Vector2(2436, 500);
        var letterbox = UI("Letterbox").AddComponent<VideoImageSizeControll>();
        ((RectTransform)letterbox.transform).sizeDelta = new Vector2(1000, 1125);
        letterbox.mIsUpDownEmpty = true;
        var fen = Make<ShowFen>();
        fen.text = UI("Text", null, typeof(Text)).GetComponent<Text>();
        var loading = Make<Loading>();
        Time.timeScale = 0;
        Engine.Frame();
        // Height 500 is kept and the width follows a 2436:1125 ratio: 500 × 2436 / 1125 ≈ 1082.7.
        Assert.Equal(new Vector2(500 * 2436f / 1125, 500), ((RectTransform)video.transform).sizeDelta);
        // With mIsUpDownEmpty the width 1000 is kept and the height becomes 1000 × 1125 / 2436 ≈
        // 461.8.
        Assert.Equal(1000 * 1125f / 2436, ((RectTransform)letterbox.transform).sizeDelta.y, 3);
        // One of these scripts restores timeScale from 0 to 1 on its first frame.
        Assert.Equal(1f, Time.timeScale);
        // ShowFen writes the screen resolution as width*height.
        Assert.Contains("1080*2340", fen.text.text);
        Assert.False(loading.gameObject.activeSelf);
        Loading.ShowLoading(true);
        Assert.True(loading.gameObject.activeSelf);
    }

    [Fact]
    public void SdkHelpersAddTheCameraAndTheControllerAndForce3D()
    {
        Make<AddCam3D>().Cam3D = new GameObject("Cam3D");
        Make<AddController>();
        Make<TestMoSettting>();
        Engine.RunFrames(2);
        Assert.True(SDKController.Is3DMode);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SDKController>());
        Assert.Equal(2, AndroidDevice.Calls.Count(c => c == "com.vstar3d.S3DApi.S3DApi.switch3D(True)"));
        // The Cam3D prefab is not instantiated at once; it appears only after about a second.
        Assert.Null(GameObject.Find("Cam3D(Clone)"));
        Engine.RunSeconds(1f);
        Assert.NotNull(GameObject.Find("Cam3D(Clone)"));
    }

    [Fact]
    public void SmallPanelsHideOpenTheirLinkAndShowTheUsedAccessory()
    {
        var tip = Make<AndroidTipPanel>();
        tip.OnKnowClic();
        Assert.False(tip.gameObject.activeSelf);
        // UpdatePanelUI opens the Android link taken from mInfo.
        SettingData.mInfo = new SettingReceiveInfo("game", "game", "t", "", "https://appmarket.example/android/game", "");
        var update = Make<UpdatePanelUI>();
        update.OnUpdateClick();
        Assert.Equal("https://appmarket.example/android/game", Engine.OpenedURLs.Single());
        update.OnCancelClick();
        Assert.False(update.gameObject.activeSelf);

        var character = Make<Character>();
        character.accessories = new[] { Make<CharacterAccessories>("Hat"), Make<CharacterAccessories>("Cap") };
        // With usedAccessory set to 1, only the second accessory is active.
        PlayerData.instance.usedAccessory = 1;
        character.SetupAccesory(0);
        Assert.Equal(new[] { false, true }, character.accessories.Select(a => a.gameObject.activeSelf));

        // ValidateCertificate is private, so it is called by reflection, and arbitrary bytes must
        // fail it.
        var validate = typeof(TestCERT).GetMethod("ValidateCertificate", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.False((bool)validate.Invoke(new TestCERT(), new object[] { new byte[] { 1, 2, 3 } }));
    }

    static PrivacyPolicy Policy()
    {
        var policy = UI("PrivacyPolicy");
        var panel = UI("Panel", policy.transform);
        UI("AcceptBtn", panel.transform, typeof(Button));
        UI("PrivateProcyBtn", panel.transform, typeof(Button));
        var info = UI("Info", policy.transform);
        UI("BackBtn", info.transform, typeof(Button));
        // The text sits at Info/Image/Scroll View/Viewport/Text, the path where PrivacyPolicy
        // looks for it.
        var text = UI("Text", UI("Viewport", UI("Scroll View", UI("Image", info.transform).transform).transform).transform, typeof(Text));
        text.GetComponent<Text>().text = "欢迎使用3D隧道赛车";
        return policy.AddComponent<PrivacyPolicy>();
    }

    [Fact]
    public void PrivacyPolicyShowsTheProductNameAndStoresConsent()
    {
        var policy = Policy();
        Engine.Frame();
        Assert.Equal("欢迎使用Stair Game", policy.content.text);
        Assert.False(policy.info.gameObject.activeSelf);
        Engine.Click(policy.transform.Find("Panel/PrivateProcyBtn").gameObject);
        Assert.True(policy.info.gameObject.activeSelf);
        Engine.Click(policy.info.Find("BackBtn").gameObject);
        Assert.False(policy.info.gameObject.activeSelf);
        Engine.Click(policy.transform.Find("Panel/AcceptBtn").gameObject);
        Assert.False(policy.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(PrivacyPolicy.IsAcceptKey));
        // Once consent is stored, a newly created policy panel hides itself.
        Assert.False(Policy().gameObject.activeSelf);
    }

    [Fact]
    public void IntroVideoPlaysIntoTheImageThenOpensTheChooserOrTheMainScene()
    {
        // Runs the intro once with no mode stored and once with mode 0 stored.
        foreach (var stored in new[] { false, true })
        {
            if (stored) PlayerPrefs.SetInt(Wait2LoadLobby.IS3DKEY, 0);
            var intro = Make<SimpleUIFrame.Ctrl_MovingCtrl>();
            intro.image = UI("Video", null, typeof(RawImage)).GetComponent<RawImage>();
            // A one-second clip, so the end comes after 1.1 s of playing.
            intro.videoToPlay = new VideoClip { length = 1 };
            intro.PlayVideos();
            Engine.RunFrames(3);
            Assert.True(intro.IsPlaying());
            Assert.NotNull(intro.image.texture);
            if (!stored)
            {
                intro.PauseVideos();   // a paused video is not over
                Engine.RunSeconds(1.1f);
                Assert.NotEqual("L2Choose", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                intro.ContinueVideos();
            }
            Engine.RunSeconds(1.1f);
            Assert.Equal(stored ? "" : "L2Choose", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // With no mode stored the intro opens the chooser scene by name. With a mode stored it
            // goes straight to build index 2.
            Assert.Equal(stored ? 2 : -1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
    }
}
