using UnityEngine;

namespace selsatra
{
    /// <summary>
    /// 网络类型
    /// </summary>
    public enum NetworkType
    {
        Dev, //开发
        Formal, //正式
    }
}
