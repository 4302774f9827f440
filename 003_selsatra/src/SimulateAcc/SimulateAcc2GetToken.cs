using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using SimulateAcc;
using LitJson;
using System;
using System.Text;
using selsatra;

namespace SimulateAcc
{
    public class Respone
    {
        public bool IsSuccGet;
        public string Token;
        public Respone() { }
        public Respone(bool isSuccGet, string token)
        {
            IsSuccGet = isSuccGet;
            Token = token;
        }
    }
    public class URLFactory
    {
        static string registerUrl = "https://appcommon.api.example/api/sign/register";
        static string loginURL = "https://appcommon.api.example/api/sign/login";
        static string registerUrl_dev = "https://appcommon-test.api.example/api/sign/register";
        static string loginURL_dev = "https://appcommon-test.api.example/api/sign/login";
        static string getMoreURL = "https://appcommon.api.example/api/more/app";
        static string getMoreURL_dev = "https://appcommon.api.example/api/more/app";

        public static NetworkType networkType = NetworkType.Dev;

        public static string getLoginURL()
        {
            if (networkType == NetworkType.Dev)
            {
                return loginURL_dev;
            }
            else
            {
                return loginURL;
            }
        }
        public static string getlregisterURL()
        {
            if (networkType == NetworkType.Dev)
            {
                return registerUrl_dev;
            }
            else
            {
                return registerUrl;
            }
        }
        public static string getMoreAppURL()
        {
            if (networkType == NetworkType.Dev)
            {
                return getMoreURL_dev;
            }
            else
            {
                return getMoreURL;
            }
        }

    }
    public class SimulateAcc2GetToken : MonoBehaviour
    {
        static string token = "";
        private static Action<Respone> callbackAction;




        static GameObject tokenGo;
        public static GameObject TokenGo
        {
            get
            {
                if (!tokenGo)
                {
                    tokenGo = new GameObject("HttpRequest");
                }
                return tokenGo;
            }
        }
        public static void RegisterLoginAcc2GetToken(Action<Respone> callback)
        {
            callbackAction = callback;
            TokenGo.AddComponent<SimulateAcc2GetToken>();
        }
        public void Awake()
        {
            StartCoroutine(GetURL());
        }

        IEnumerator GetURL()
        {
            WWWForm form = new WWWForm();
            string acc = "game1" + IOSUtil.GetIOSdeviceUUID().Substring(0, 7);

            form.AddField("username", acc);
            form.AddField("project", "game");
            form.AddField("password", acc);
            UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getlregisterURL(), form);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.Log(webRequest.error);
                callbackAction?.Invoke(new Respone(false, ""));
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            JsonData jsonData = JsonMapper.ToObject(webRequest.downloadHandler.text);


            if (jsonData["code"].ToString() == "-1")
            {
                yield return Login(acc, acc);
            }
            else if (jsonData["code"].ToString() == "0")
            {
                token = jsonData["data"]["token"].ToString();
                callbackAction?.Invoke(new Respone(true, token));
            }
        }

        public IEnumerator Login(string acc, string psw)
        {
            WWWForm form = new WWWForm();
            form.AddField("username", acc);
            Debug.Log(SystemInfo.deviceUniqueIdentifier);
            form.AddField("project", "game");
            form.AddField("password", psw);
            UnityWebRequest webRequest = UnityWebRequest.Post(URLFactory.getLoginURL(), form);
            yield return webRequest.SendWebRequest();
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                Debug.LogError(webRequest.error);
                callbackAction?.Invoke(new Respone(false, token));
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(webRequest.downloadHandler.text);
            JsonData jsonData = JsonMapper.ToObject(Encoding.UTF8.GetString(bytes));
            if (jsonData["code"].ToString() == "0")
            {
                token = jsonData["data"]["token"].ToString();
                callbackAction?.Invoke(new Respone(true, token));

            }
            else
            {
                callbackAction?.Invoke(new Respone(false, token));

            }

        }

        private void Update()
        {

        }
    }
}
