using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using selsatra;

namespace SimulateAcc
{
    public class GetMoreAppURLRespone
    {
        public bool IsHasNewURL;
        public GetMoreAppURLRespone(bool isHasNewUrl)
        {
            IsHasNewURL = isHasNewUrl;
        }
    }
    public class GetMoreAppURLMgr : MonoBehaviour
    {
        private static Action<GetMoreAppURLRespone> callbackAction;
        private static string offUrl = "https://appmarket.example/";
        public void Awake()
        {
            inst = this;
        }
        void RequestURL()
        {
            StartCoroutine(GetMoreAppURL1());
        }

        private static void GetMoreAppURLRequest(Action<GetMoreAppURLRespone> callback)
        {
            callbackAction = callback;
            if (!SimulateAcc2GetToken.TokenGo.GetComponent<GetMoreAppURLMgr>())
            {
                SimulateAcc2GetToken.TokenGo.AddComponent<GetMoreAppURLMgr>();
            }
            inst.RequestURL();
        }

        IEnumerator GetMoreAppURL1()
        {
            if (CheckIsNewURL())
            {
                callbackAction?.Invoke(new GetMoreAppURLRespone(true));
                yield break;
            }
            WWWForm form = new WWWForm();
            if (Application.platform == RuntimePlatform.Android)
            {
                form.AddField("system", "android");
            }
            else
            {
                form.AddField("system", "ios");
            }
            UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getMoreAppURL(), form);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
                callbackAction?.Invoke(new GetMoreAppURLRespone(false));

            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);
            if (jsonData["code"].ToString() == "0")
            {
                currentURL = jsonData["data"]["link"].ToString();
                Debug.Log("currentURL" + currentURL);

                if (CheckIsNewURL())
                {
                    Debug.Log("URL is not click");
                    callbackAction?.Invoke(new GetMoreAppURLRespone(true));
                }
                else
                {
                    callbackAction?.Invoke(new GetMoreAppURLRespone(false));
                    Debug.Log("URL is Click");
                }
            }
        }

        static string currentURL;
        static List<GameObject> redPoints = new List<GameObject>();
        private static bool CheckIsNewURL()
        {
            bool isNewURL = false;
            if (!string.IsNullOrEmpty(currentURL))
            {
                isNewURL = !PlayerPrefs.HasKey(currentURL);
            }
            else
            {
                Debug.LogError("url 不能为空");
            }
            return isNewURL;
        }

        private void OnApplicationFocus(bool Focus)
        {
            if (Focus)
            {
                ReflashAllRedPoints();
            }
        }
        public static void RegisterMoreIcon(GameObject redPoint)
        {
            redPoint.gameObject.SetActive(false);
            redPoints.Add(redPoint);
            ReflashAllRedPoints();
        }

        static void ReflashAllRedPoints()
        {
            GetMoreAppURLRequest((res) =>
            {
                for (int i = 0; i < redPoints.Count; i++)
                {
                    if (redPoints[i] != null)
                    {
                        if (res.IsHasNewURL)
                        {
                            redPoints[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            redPoints[i].gameObject.SetActive(false);
                        }
                    }
                }

            });
        }

        public static GetMoreAppURLMgr inst;
        public static void OpenURL_Save()
        {
            if (!string.IsNullOrEmpty(currentURL))
            {
                if (CheckIsNewURL())
                {
                    Application.OpenURL(currentURL);
                    PlayerPrefs.SetString(currentURL, "clicked");
                }
                else
                {
                    Application.OpenURL(offUrl);
                }

            }
            else
            {
                Debug.LogError("先调用 GetMoreAppURLRequest 获得url");
            }
        }
    }

}
