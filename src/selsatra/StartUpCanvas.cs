/*
 * Runs the launch splash. A logo video plays first, then the page waits up to six seconds for
 * splash data requested from the network. It then shows a video or an image with a per-second skip
 * countdown and asks for camera and storage permissions. Finally it calls the caller's callback
 * and destroys itself. ShowStartUp starts the sequence, SetData supplies the data while it runs,
 * and the timeout, skip, link and completion paths all end through EndShow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Android;

namespace selsatra
{
    public class StartUpCanvas : MonoBehaviour
    {
        private StartUpData data;
        private static string mPrefabPath = "Prefabs/UI/StartUpCanvas";
        private static bool isShow = false;

        public VideoPlayer logoPlayer;
        public GameObject page;
        public RawImage ShowImg;
        public VideoPlayer videoPlayer;
        public Text SkipBtnTxt;

        private int timeLength;

        /// <summary>
        /// 静态对象
        /// </summary>
        private static StartUpCanvas _instance = null;

        /// <summary>
        /// 静态访问器 
        /// </summary>
        public static StartUpCanvas Instance
        {
            get
            {
                // isShow stays true after the first creation, so once this object has been
                // destroyed the accessor returns null instead of building a new splash.
                if (!_instance && !isShow)
                {
                    GameObject prefabObj;
                    // 克隆 
                    prefabObj = Instantiate(Resources.Load(mPrefabPath)) as GameObject;
                    prefabObj.transform.position = Vector3.zero;
                    _instance = prefabObj.GetComponent<StartUpCanvas>();
                    _instance.Init();
                    isShow = true;
                }
                return _instance;
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="data"></param>
        public void SetData(StartUpData data)
        {
            this.data = data;
            Debug.Log("belmenix:设置了闪屏数据");
            // An address containing mp4 is treated as a video and counted down from Video_time;
            // anything else uses Time.
            if (data.Img.Contains("mp4"))
            {
                timeLength = data.Video_time;
            }
            else
            {
                timeLength = data.Time;
            }
            SkipBtnTxt.text = "跳过 " + timeLength;
        }

        public void Init()
        {
            // Parks the page far above the view so it stays hidden until ShowMainAsyn moves it
            // back to the origin.
            page.transform.localPosition = new Vector3(0, 10000, 0);
        }

        IEnumerator ShowMainAsyn()
        {
            logoPlayer.Play();
            while (!logoPlayer.isPrepared)
            {
                yield return new WaitForEndOfFrame();
            }

            while (logoPlayer.isPlaying)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            var dataTime = 0f;
            // Polls every 0.1 s, about 60 times, for data set by SetData. Status 1 continues to
            // the display; any other status ends the splash.
            while (dataTime < 6f)
            {
                if (data != null)
                {
                    if (data.Status == 1)
                    {
                        break;
                    }
                    else
                    {
                        EndShow();
                    }
                }
                dataTime += 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
            if(dataTime >= 6f)
            {
                EndShow();
            }

            yield return new WaitForEndOfFrame();
            if(data.Img.Contains("mp4"))
            {
                var render = new RenderTexture(2436, 1125, 0);
                videoPlayer.targetTexture = render;
                videoPlayer.url = data.Img;
                videoPlayer.Play();
                ShowImg.texture = render;
                var time = 0f;
                // Waits at most Video_time seconds for the video to prepare. If preparation takes
                // that long, the splash ends.
                while(!videoPlayer.isPrepared && time < data.Video_time)
                {
                    time += 0.1f;
                    yield return new WaitForSeconds(0.1f);
                }
                if(time >= data.Video_time)
                {
                    EndShow();
                }
            }
            else if (data.ImgTexture != null)
            {
                ShowImg.texture = data.ImgTexture;
            }
            else
            {
                EndShow();
            }
            
            yield return new WaitForEndOfFrame();
            page.transform.localPosition = Vector3.zero;
            logoPlayer.gameObject.SetActive(false);
            // Counts down inclusively: a timeLength of 3 shows 3, 2, 1 and 0, one second each.
            while (timeLength >= 0)
            {
                SkipBtnTxt.text = "跳过 " + timeLength;
                yield return new WaitForSeconds(1);
                timeLength--;
            }
            // Repeats the permission request every fixed step until it is granted, so the splash
            // does not end while camera or storage access is refused.
            while(!Permission.HasUserAuthorizedPermission(Permission.Camera))
            {
                Permission.RequestUserPermission(Permission.Camera);
                yield return new WaitForFixedUpdate();
            }
            while(!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite))
            {
                Permission.RequestUserPermission(Permission.ExternalStorageWrite);
                yield return new WaitForFixedUpdate();
            }
            EndShow();
        }

        public void JumpBtnOnClick()
        {
            // With no link the press does nothing; otherwise the link opens and the splash ends.
            if (!string.IsNullOrEmpty(data.Link))
            {
                Application.OpenURL(data.Link);
                SkipBtnClick();
            }
        }

        /// <summary>
        /// 跳过
        /// </summary>
        public void SkipBtnClick()
        {
            EndShow();
        }

        /// <summary>
        /// 显示结束
        /// </summary>
        public void EndShow()
        {
            // Stopping by name works because ShowMainAsyn is started by name. Destruction is
            // deferred to the end of the frame.
            StopCoroutine("ShowMainAsyn");
            if (endShow != null)
            {
                endShow();
            }
            StartCoroutine(wait2Des());
        }

        IEnumerator wait2Des()
        {
            yield return new WaitForEndOfFrame();
            Destroy(gameObject);
        }

        private System.Action endShow = null;
        /// <summary>
        /// 显示闪屏
        /// </summary>
        public void ShowStartUp(System.Action endShow = null)
        {
            this.endShow = endShow;
            SystemNetwork.GetStartup();
            StartCoroutine("ShowMainAsyn");
        }
    }
}
