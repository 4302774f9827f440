/*
 * Static state shared across the plugin. StringEnum holds settings that Init and the network
 * callbacks fill in and that the UI and requests read. MyColor is a fixed palette. StringURL joins
 * endpoint paths onto a test host or a formal host, chosen by the current network type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace selsatra
{
	public class EnumTool : MonoBehaviour
	{


	}

	public class StringEnum
	{
		public static string projectName = "";
		public static NetworkType nowType;
		/// <summary>
		/// Set from the cached preference or from the activation request, whichever answers first.
		/// </summary>
		public static bool is3DActive = false;
		public static string token = "";
		public static string appDisplayName = "";
		/// <summary>
		/// Stays black unless Init is given a non-default colour.
		/// </summary>
		public static Color appColor = Color.black;
		public static string appVersion;
		/// <summary>
		/// True only when the server's latest version compares as newer than the running one.
		/// </summary>
		public static bool needUpdate = false;
		/// <summary>
		/// Filled by PluginCanvas.UUIDCallBack; the activation request waits up to five seconds for
		/// it to be non-empty.
		/// </summary>
		public static string uuid = "";

		/// <summary>
		/// These values are the same strings that Demo.TipTest switches on, one for each tip type.
		/// </summary>
		public static Dictionary<TipType, string> tipUIName = new Dictionary<TipType, string>()
	{
		{ TipType.Fade,"FadeTip" },
		{ TipType.Sure3D,"Sure3DTip" },
		{ TipType.Is3DActive,"Is3DActiveTip" },
		{ TipType.AppUpdate,"AppUpdateTip" },
		{ TipType.Buy3DShow,"Buy3DShowTip" },
		{ TipType.PrivacyPolicy,"PrivacyPolicyTip" }
	};
	}

	public class MyColor
	{
		public static Color 灰色 = new Color(0.6627451f, 0.654902f, 0.6627451f, 1);
		public static Color 浅绿 = new Color(0.3137255f, 0.76862746f, 0.6039216f, 1);
		public static Color 浅灰色 = new Color(0.6f, 0.6f, 0.6f, 1);
		public static Color 黑色 = new Color(0.2f, 0.2f, 0.2f, 1);
		public static Color 白色 = new Color(0.9647059f, 0.9647059f, 0.9647059f, 1);

	}


	public class StringURL
	{
		public static string shareImgURL = "";
		public static string fansURL = "https://appmarket.example/";
		public static string androidAppPath = "https://appmarket.example/";
		public static string iosAppPath = "https://appmarket.example/";
		/// <summary>
		/// 测试
		/// </summary>
		public static string linkTest = "https://appcommon-test.api.example";
		/// <summary>
		/// 正式
		/// </summary>
		public static string linkFormal = "https://appcommon.api.example";
		public static string userInfo = "/api/person/userinfo";

		public static string urlStartup = "/api/ad/startup";
		public static string urlVersion = "/api/version/query";
		public static string urlActive = "/api/active/uuidQuery";
		public static string urlAddPage = "/api/page/inc";
		public static string urlGetDisplayName = "/api/manage/projects";


		/// <summary>
		/// Only NetworkType.Dev picks the test host; every other type, Formal included, uses the
		/// formal host. For example, urlVersion under Dev becomes linkTest followed by
		/// "/api/version/query".
		/// </summary>
		public static string GetServerLink(string link)
		{
			string link1;
			if (StringEnum.nowType == NetworkType.Dev)
			{
				link1 = linkTest + link;
			}
			else
			{
				link1 = linkFormal + link;
			}
			return link1;
		}
	}

}
