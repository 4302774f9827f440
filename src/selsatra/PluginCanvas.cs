/*
 * A persistent UI canvas, loaded from Resources on first use, that carries plugin-wide overlays.
 * It sets the scaler to match height in landscape or width in portrait, hides the logo once the
 * startup video plays, and blocks input while the screen rotates. On Init it keeps requesting the
 * Android permissions until granted, then asks a native helper for the device UUID, which
 * UUIDCallBack stores in StringEnum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using selsatra;
using UnityEngine.UI;

namespace selsatra
{
	public class PluginCanvas : MonoBehaviour
	{
		public Canvas canvas;

		public CanvasScaler scaler;

		public GameObject CannotClick;
		public GameObject LogoImg;
		private bool turning = false;

		private static string mPrefabPath = "Prefabs/UI/PluginCanvas";
		private static PluginCanvas _instance = null;
		/// <summary>
		/// The first access instantiates the prefab and runs Init, which starts the permission and
		/// UUID sequence.
		/// </summary>
		public static PluginCanvas Instance
		{
			get
			{
				if (!_instance)
				{
					var go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(mPrefabPath));
					go.transform.position = Vector3.zero;
					go.name = "PluginCanvas";
					_instance = go.GetComponent<PluginCanvas>();
					_instance.Init();
				}
				return _instance;
			}
		}

		public void Init()
		{
			SetCanvasScaler();
			DontDestroyOnLoad(gameObject);
			StartCoroutine("GetPermission");
		}
		// Update is called once per frame
		void Update()
		{
			CheckStartUp();
		}

		public void CheckStartUp()
		{
			// Runs every frame. The logo stays up until the startup video is both prepared and
			// playing, so it does not disappear before the video has a frame to show.
			if (LogoImg.activeSelf && StartUpCanvas.Instance != null)
			{
				if (StartUpCanvas.Instance.logoPlayer.isPrepared && StartUpCanvas.Instance.logoPlayer.isPlaying)
				{
					StartCoroutine(CloseImg());
				}
			}
		}

		private IEnumerator CloseImg()
		{
			// Waiting two end-of-frames gives the video time to render before the logo is removed.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			LogoImg.SetActive(false);
		}


		/// <summary>
		/// Passing exactly 0 or 1 forces that match. Any other value, such as the default -1, picks
		/// by screen shape: 1920x1080 gives 1 (match height), and 1080x1920 gives 0 (match width).
		/// </summary>
		public void SetCanvasScaler(float match = -1)
		{
			if (match == 1 || match == 0)
			{
				scaler.matchWidthOrHeight = match;
				return;
			}
			if (Screen.width > Screen.height)
			{
				scaler.matchWidthOrHeight = 1;
			}
			else
			{
				scaler.matchWidthOrHeight = 0;
			}
		}

		public void ScreenTurn(ScreenOrientation orientation, System.Action callback)
		{
			// A call made during a rotation is dropped, and its callback never runs.
			if (!turning)
			{
				StartCoroutine(WaitScreenTurnAsyn(orientation, callback));
			}
		}

		//禁止点击
		//等待屏幕转换
		//canvasscaler 改变
		public IEnumerator WaitScreenTurnAsyn(ScreenOrientation orientation, System.Action callback)
		{
			turning = true;
			CannotClick.SetActive(true);
			CannotClick.transform.SetAsLastSibling();

			Screen.orientation = orientation;
			yield return null;//隔一帧开始判断
			// Portrait waits until width is no longer greater than height; every other orientation
			// is treated as landscape and waits until width exceeds height.
			if (orientation == ScreenOrientation.Portrait)
			{
				while (Screen.width > Screen.height)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				while (Screen.width <= Screen.height)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			yield return new WaitForEndOfFrame();//过一帧，让界面再更新一下；
			SetCanvasScaler();
			turning = false;
			CannotClick.SetActive(false);
			callback();
		}

		private IEnumerator GetPermission()
		{
			yield return null;
			// Requests are repeated once a second until the user grants each permission, camera
			// first and then storage.
			while(!UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.CAMERA"))
			{
				UnityEngine.Android.Permission.RequestUserPermission("android.permission.CAMERA");
				yield return new WaitForSeconds(1);
			}
			while (!UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
			{
				UnityEngine.Android.Permission.RequestUserPermission("android.permission.WRITE_EXTERNAL_STORAGE");
				yield return new WaitForSeconds(1);
			}
			yield return new WaitForFixedUpdate();
			// The UUID is requested only after both permissions are granted.
			GetUUID();
		}

		public void GetUUID()
		{
			AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass ajc2 = new AndroidJavaClass("com.example.tools.Util");
			ajc2.CallStatic("GetUUID", ajo);
		}

		public void UUIDCallBack(string uuid)
		{
			Debug.Log("zylog:AndroidUUID:" + uuid);
			StringEnum.uuid = uuid;
		}
	}
}
