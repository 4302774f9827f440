/*
 * A persistent MonoBehaviour that runs each plugin request as a coroutine: it posts a form to a
 * StringURL endpoint, parses the JSON reply with LitJson, and writes the results into StringEnum
 * or hands them to StartUpCanvas. A reply counts as successful only when its "code" field is "0".
 * The singleton Instance finds or creates the one host object that these coroutines run on.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using selsatra;

namespace selsatra
{
	public class NetworkManager : MonoBehaviour
	{

		/// <summary>
		/// The cached instance that Instance returns; it is reset only if the object is destroyed.
		/// </summary>
		private static NetworkManager _instance;



		/// <summary>
		/// 获取是否有新版本
		/// </summary>
		public void GetVerifyStatePost()
		{
			StartCoroutine(GetVerifyStatePostAsyn());
		}

		/// <summary>
		/// Sends the running version and project name, then records the latest version and whether
		/// an update is needed.
		/// </summary>
		private IEnumerator GetVerifyStatePostAsyn()
		{
			WWWForm form = new WWWForm();
			form.AddField("version", Application.version);
			form.AddField("project", StringEnum.projectName);
			string link = StringURL.GetServerLink(StringURL.urlVersion);
			using UnityWebRequest webRequest = UnityWebRequest.Post(link, form);
			yield return webRequest.SendWebRequest();
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
				JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
				// Any non-zero code shows the server's "msg" as a fade tip and leaves needUpdate
				// unchanged.
				if (jsonData["code"].ToString() == "0")
				{
					StringEnum.appVersion = jsonData["data"]["latest"].ToString();
					if (CompareVersion(Application.version, StringEnum.appVersion) < 0)
					{
						StringEnum.needUpdate = true;
					}
					else
					{
						StringEnum.needUpdate = false;
					}
				}
				else
				{
					CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Fade, jsonData["msg"].ToString());
				}
			}
		}

		/// <summary>
		/// Returns a negative number when current is older. For "1.2" against "1.10", Version
		/// compares minor 2 with 10 and returns -1. If either string does not parse, for instance a
		/// single number like "1", it falls back to plain string comparison.
		/// </summary>
		private static int CompareVersion(string current, string latest)
		{
			Version currentVersion;
			Version latestVersion;
			if (Version.TryParse(current, out currentVersion) && Version.TryParse(latest, out latestVersion))
			{
				return currentVersion.CompareTo(latestVersion);
			}
			return string.Compare(current, latest);
		}



		/// <summary>
		/// 获取是否开启启动页
		/// </summary>
		public void GetStartupPost()
		{
			StartCoroutine(GetStartupPostAsyn());
		}
		private IEnumerator GetStartupPostAsyn()
		{
			WWWForm form = new WWWForm();
			form.AddField("project", StringEnum.projectName);
			string link = StringURL.GetServerLink(StringURL.urlStartup);
			using UnityWebRequest webRequest = UnityWebRequest.Post(link, form);
			yield return webRequest.SendWebRequest();
			// On a transport or HTTP error the coroutine ends, so StartUpCanvas never gets data.
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
				yield break;
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
			}
			JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);

			if (jsonData["code"].ToString() == "0")
			{
				StartUpData data = new StartUpData();
				// These casts require status, time and video_time to be JSON integers.
				data.Status = (int)jsonData["data"]["status"];
				data.Img = jsonData["data"]["img"].ToString();
				data.Link = jsonData["data"]["link"].ToString();
				data.Time = (int)jsonData["data"]["time"];
				data.Video_time = (int)jsonData["data"]["video_time"];
				if (data.Status == 1)
				{

					// Only URLs that contain "jpg" or "png" anywhere are downloaded as textures;
					// for any other image the data is passed on without a texture.
					if (data.Img.Contains("jpg") || data.Img.Contains("png"))
					{
						using UnityWebRequest texRequest = new UnityWebRequest(data.Img);
						DownloadHandlerTexture tex = new DownloadHandlerTexture();
						texRequest.downloadHandler = tex;
						yield return texRequest.SendWebRequest();
						// If the download fails, ImgTexture stays unset, but the data is still
						// handed to StartUpCanvas below.
						if (!texRequest.isNetworkError && tex.isDone)
						{
							data.ImgTexture = tex.texture;
						}
						else
						{
							Debug.Log("zylog:启动图片加载错误，关闭启动闪屏组件");
						}
					}

				}
				else
				{
					Debug.Log("zylog:启动页未开启");
				}
				// The data is passed on for every status, including a disabled startup page.
				if (StartUpCanvas.Instance != null)
				{
					StartUpCanvas.Instance.SetData(data);
				}

			}

		}


		/// <summary>
		/// Reuses an existing NetworkManager in the scene; otherwise it creates one on a new
		/// GameObject that survives scene loads.
		/// </summary>
		public static NetworkManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
					if (_instance == null)
					{
						GameObject gameObject = new GameObject("NetworkManager");
						_instance = gameObject.AddComponent(typeof(NetworkManager)) as NetworkManager;
						DontDestroyOnLoad(gameObject);
					}
				}
				return _instance;
			}
		}


		/// <summary>
		/// 是否激活3D展示
		/// </summary>
		/// <param name="active"></param>
		public void Get3DActivePost(Action<bool> active = null)
		{
			StartCoroutine(Get3DActivePostAsyn(active));
		}
		private IEnumerator Get3DActivePostAsyn(Action<bool> active = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("project", StringEnum.projectName);
			// Polls every frame for up to five seconds of unscaled time, waiting for PluginCanvas
			// to deliver the device UUID; without one, no request is sent.
			float uuidDeadline = Time.unscaledTime + 5f;
			while (string.IsNullOrEmpty(StringEnum.uuid) && Time.unscaledTime < uuidDeadline)
			{
				yield return null;
			}
			if (string.IsNullOrEmpty(StringEnum.uuid))
			{
				Debug.Log("zylog:未找到uuid！");
				yield break;
			}
			string uuid = StringEnum.uuid;
			Debug.Log("zylog:获取到的uuid为："+uuid);
			form.AddField("uuid", uuid);
			string link = StringURL.GetServerLink(StringURL.urlActive);
			UnityWebRequest webRequest = UnityWebRequest.Post(link, form);
			// The token is sent as a header; SystemNetwork.Get3DActive sets it before starting
			// this request.
			webRequest.SetRequestHeader("Token", StringEnum.token);
			yield return webRequest.SendWebRequest();
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
			}
			JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
			if (jsonData["code"].ToString() == "0")
			{
				// Only an active result is saved to PlayerPrefs, so later Get3DActive calls skip
				// the network; an inactive result is kept in memory only.
				if (jsonData["data"]["active"].ToString() == "1")
				{
					StringEnum.is3DActive = true;
					if (active != null)
					{
						active(true);
					}
					PlayerPrefs.SetInt("is3DActive", 1);
				}
				else
				{
					StringEnum.is3DActive = false;
					if (active != null)
					{
						active(false);
					}
				}
			}

		}

		/// <summary>
		/// 添加付费页面转换次数 
		/// </summary>
		/// <param name="time">点击购买按钮距离此界面打开时间 单位毫秒</param>
		public void AddPageIncPost(int time)
		{
			StartCoroutine(AddPageIncPostAsyn(time));
		}
		/// <summary>
		/// The page name is always "aboutPurchase"; time is the delay in milliseconds between
		/// opening that page and tapping buy.
		/// </summary>
		private IEnumerator AddPageIncPostAsyn(int time)
		{
			WWWForm form = new WWWForm();

			form.AddField("project", StringEnum.projectName);
			form.AddField("page", "aboutPurchase");
			form.AddField("time", time);
			string link = StringURL.GetServerLink(StringURL.urlAddPage);
			using UnityWebRequest webRequest = UnityWebRequest.Post(link, form);
			webRequest.SetRequestHeader("Token", StringEnum.token);
			yield return webRequest.SendWebRequest();
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
			}

		}


		/// <summary>
		/// 获取显示的应用名称
		/// </summary>
		public void GetDisplayNamePost()
		{
			StartCoroutine(GetDisplayNamePostAsyn());
		}
		private IEnumerator GetDisplayNamePostAsyn()
		{
			WWWForm form = new WWWForm();
			string link = StringURL.GetServerLink(StringURL.urlGetDisplayName);
			using UnityWebRequest webRequest = UnityWebRequest.Post(link, form);
			yield return webRequest.SendWebRequest();
			if (webRequest.isHttpError || webRequest.isNetworkError)
			{
				Debug.Log(webRequest.error);
				yield break;
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
			}
			JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
			if (jsonData["code"].ToString() == "0")
			{
				// The display name is read from data, then the entry keyed by projectName, then
				// its "cn" field, so projectName has to be set before this runs.
				StringEnum.appDisplayName = jsonData["data"][StringEnum.projectName]["cn"].ToString();
				Debug.Log("zylog：获取到app名称：" + StringEnum.appDisplayName);
			}
		}




	}
}
