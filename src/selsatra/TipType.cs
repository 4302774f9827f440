using UnityEngine;

namespace selsatra
{
    /// <summary>
    /// 提示类型
    /// </summary>
    public enum TipType
    {
        Fade, //过渡
        Sure3D, //确认切换3d
        Is3DActive, //确认进入doll活动
        AppUpdate, //app有新版本
        Buy3DShow, //超时扣时
        PrivacyPolicy, //隐私协议
    }
}
