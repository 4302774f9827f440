/*
 * Returns the device identifier that Unity's SystemInfo.deviceUniqueIdentifier reports, through a
 * static helper.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace selsatra
{
    public static class IOSUtil
    {
        [DllImport("__Internal")]
        private static extern string GetdeviceUUID();

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public static string GetIOSdeviceUUID()
        {
            return UnityEngine.SystemInfo.deviceUniqueIdentifier;

        }
    }
}
