using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Opens the device's photo picker; the picked file is loaded into a texture and handed to the callback.
/// </summary>
public class NativeCall : MonoBehaviour
{
    static Action<Texture2D> photoCallback;

    public static void OpenPhoto(Action<Texture2D> callback)
    {
        photoCallback = callback;
        if (!GameObject.Find("NativeCall"))
        {
            new GameObject("NativeCall").AddComponent<NativeCall>();
        }
        AndroidJavaClass util = new AndroidJavaClass("com.example.tools.Util");
        util.CallStatic("OpenPhoto", "NativeCall", "OnPhotoPicked");
    }

    //安卓回调：选中图片的路径，取消时为空
    void OnPhotoPicked(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        photoCallback(texture);
    }
}
