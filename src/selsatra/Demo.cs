/*
 * A test component. On Awake it can wipe saved preferences, then initialises the network layer,
 * plays the startup screen and asks whether 3D display is active. TipTest opens each tip type
 * under the same name that StringEnum.tipUIName gives it.
 */
using UnityEngine;
using selsatra;

namespace selsatra
{
public class Demo : MonoBehaviour
{
	public bool ClearAllPlayerPrefs = false;
	private void Awake()
	{
		if (ClearAllPlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
		}
		// Init has to run first, because it sets the project name and network type that the later
		// activation request reads.
		SystemNetwork.Init("3dphoto", NetworkType.Formal, MyColor.浅绿);
		StartUpCanvas.Instance.ShowStartUp(EndShow);
		SystemNetwork.Get3DActive();
	}

	private void EndShow()
	{
		Debug.Log("播放完成");
		// EndShow only logs the current flag, so it can print false while the activation request
		// is still in flight.
		Debug.Log("是否激活：" + StringEnum.is3DActive);
	}
	private void IsActive(bool active)
	{
		Debug.Log("是否激活：" + active);
	}

	public void TipTest(string s)
	{
		Debug.Log("zylog:测试通知:" + s);

		// A name that matches no case falls through to default and shows nothing.
		switch (s)
		{
			case "FadeTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Fade, "测试一下能不能用");
				break;
			case "Sure3DTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Sure3D);
				break;
			case "Is3DActiveTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Is3DActive);
				break;
			case "AppUpdateTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.AppUpdate, "https://www.baidu.com", "https://www.baidu.com?1");
				break;
			case "Buy3DShowTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Buy3DShow);
				break;
			case "PrivacyPolicyTip":
				CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.PrivacyPolicy);
				break;
			default:
				break;
		}
	}

}
}
