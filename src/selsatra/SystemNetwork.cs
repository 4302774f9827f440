/*
 * A static facade over NetworkManager that the host app calls. Init must run first: it fixes the
 * orientation, network type, project and display names and the colour, and starts the version and
 * name lookups. Get3DActive decides where the activation answer comes from: the cached preference,
 * a token that was passed in or saved, or an account registration whose callback then starts the
 * request.
 */
using System;
using UnityEngine;
using SimulateAcc;
using UnityEngine.EventSystems;

namespace selsatra
{
	public class SystemNetwork : MonoBehaviour
	{
		/// <summary>
		/// Holds the caller's callback while registration runs, so RegisterLoginCallBack can pass
		/// it on; a newer registration call overwrites it.
		/// </summary>
		private static Action<bool> saveActiveAction;
		public static void GetVerifyState()
		{
			NetworkManager.Instance.GetVerifyStatePost();
		}



		/// <summary>
		/// 获取是否开启启动页
		/// </summary>
		public static void GetStartup()
		{
			NetworkManager.Instance.GetStartupPost();
		}

		/// <summary>
		/// 是否开启购买展示
		/// </summary>
		/// <param name="token"></param>
		/// <param name="active">回调</param>
		public static void Get3DActive(string token = null, Action<bool> active = null)
		{
			// A previously saved activation answers at once, and no token or request is needed.
			if (PlayerPrefs.GetInt("is3DActive", 0) == 1)
			{
				StringEnum.is3DActive = true;
				if (active != null)
				{
					active(true);
				}
				return;
			}
			// The token comes from the argument first, which is also saved, then from the saved
			// preference, and otherwise from a new registration.
			if (string.IsNullOrEmpty(token))
			{
				if (PlayerPrefs.GetString("Token", "") == "")
				{
					URLFactory.networkType = StringEnum.nowType;
					SimulateAcc2GetToken.RegisterLoginAcc2GetToken(RegisterLoginCallBack);
					saveActiveAction = active;
					return;
				}
				else
				{
					StringEnum.token = PlayerPrefs.GetString("Token", "");
				}
			}
			else
			{
				StringEnum.token = token;
				PlayerPrefs.SetString("Token", token);
			}
			NetworkManager.Instance.Get3DActivePost(active);

		}

		/// <summary>
		/// Saves the token it receives, then starts the activation request that was postponed.
		/// </summary>
		public static void RegisterLoginCallBack(Respone callback)
		{
			StringEnum.token = callback.Token;
			PlayerPrefs.SetString("Token", callback.Token);
			NetworkManager.Instance.Get3DActivePost(saveActiveAction);
		}


		/// <summary>
		/// 添加付费页面转换次数 
		/// </summary>
		/// <param name="time">点击购买按钮距离此界面打开时间 单位毫秒</param>
		public static void AddPageInc(int time)
		{
			NetworkManager.Instance.AddPageIncPost(time);
		}


		/// <summary>
		/// 获取显示的应用名称
		/// </summary>
		public static void GetDisplayName()
		{
			NetworkManager.Instance.GetDisplayNamePost();
		}



		/// <summary>
		/// 需要调用的接口，大部分的信息都通过调用这个接口向下个界面传入参数。
		/// </summary>
		/// <param name="appName">项目名称 这个可以是两种形式 假如名称叫XXAPP 对内的名称为3dphoto 对外的名称叫3DCAM 那么这个参数可以有两种传入形式
		/// 输入3dphoto只会用来进行网络连接 因此项目切换时需要变动此参数 适用于项目结构相同 只是换皮
		/// 输入3dphoto_3DCAM这个参数前边用来连接网络 后边是显示的名称 不需要从网络上再次拉取 适用于做新APP </param>
		/// <param name="color">应用按钮配色 与网络无关</param>
		public static void Init(string appName, NetworkType type, Color color = default)
		{
			// The orientation is forced to landscape before the canvas scaler is set below, so
			// SetCanvasScaler sees the new screen shape.
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			StringEnum.nowType = type;
			if (appName.Contains("_"))
			{
				// "3dphoto_3DCAM" gives projectName "3dphoto" and display name "3DCAM"; any parts
				// after the second underscore are ignored.
				string[] strs = appName.Split('_');
				StringEnum.projectName = strs[0];
				StringEnum.appDisplayName = strs[1];
			}
			else
			{
				StringEnum.projectName = appName;
				GetDisplayName();
			}
			GetVerifyState();
			// A default colour falls back to MyColor.黑色.
			if (color != default(Color))
			{
				StringEnum.appColor = color;
			}
			else
			{
				StringEnum.appColor = MyColor.黑色;
			}
			PluginCanvas.Instance.SetCanvasScaler();
			// An EventSystem is created only if the scene lacks one; without one, the tips'
			// buttons would not receive input.
			if (!FindObjectOfType<EventSystem>())
			{
				GameObject events = new GameObject("EventSystem");
				events.AddComponent<EventSystem>();
				events.AddComponent<StandaloneInputModule>();
			}

		}


	}


}
