// Stand-in for Unity's Android bridge and the device behind it: AndroidJavaClass/AndroidJavaObject reach a small
// simulated device that records every call. UnityPlayer.currentActivity is an activity object; the UUID util answers by
// sending UUIDCallBack with this device's id to the PluginCanvas object; the photo picker answers by sending the picture
// file named by the UNITY_PHOTO setting ("" when none) to the object and method it was given; the app's runtime
// permissions are granted, as on a device where the user allowed them, and a request is recorded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public const string UtilClass = "com.example.tools.Util";
        /// <summary>Every call made into the device since the last Reset, as "class.method(args)".</summary>
        public static readonly List<string> Calls = new List<string>();

        internal static object Invoke(string className, string method, object[] args)
        {
            Calls.Add(className + "." + method + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a)) + ")");
            if (className == UtilClass && method == "GetUUID")
                Engine.PostNativeMessage("PluginCanvas", "UUIDCallBack", SystemInfo.deviceUniqueIdentifier);
            if (className == UtilClass && method == "OpenPhoto")
                Engine.PostNativeMessage((string)args[0], (string)args[1], Engine.PhotoFile ?? "");
            return null;
        }
    }

    public class AndroidJavaObject
    {
        internal readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) => AndroidDevice.Invoke(className, methodName, args);
        public void CallStatic(string methodName, params object[] args) => AndroidDevice.Invoke(className, methodName, args);
        public T GetStatic<T>(string fieldName)
        {
            AndroidDevice.Calls.Add(className + "." + fieldName);
            return className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject("android.app.Activity") : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) => AndroidDevice.Calls.Add("requestPermission(" + permission + ")");
    }
}
