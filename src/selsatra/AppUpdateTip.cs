/*
 * Shows the update prompt with the app name and latest version, and opens the store page for the
 * current platform; when StringEnum reports no update it shows a fade tip instead and closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace selsatra
{
    public class AppUpdateTip : TipsBase
    {
        public Text VersionTxt; //当前最新版本
        public Text MainTxt; //主要文本

        void Awake()
        {
        }

        public override void Show(params object[] os)
        {
            Debug.Log(string.Format("belmenix:当前客户端版本：{0}；最新版本：{1}", Application.version, StringEnum.appVersion));
            if (!StringEnum.needUpdate)
            {
                CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Fade, "无更新");
                Close();
                return;
            }
            base.Show(os);
            // Exactly two arguments replace the Android and iOS store addresses, in that order.
            // Any other count keeps the stored addresses.
            if(os.Length == 2)
            {
                StringURL.androidAppPath = os[0].ToString();
                StringURL.iosAppPath = os[1].ToString();
            }
            MainTxt.text = StringEnum.appDisplayName + "新版本来了\n更多精彩内容马上体验！";
            VersionTxt.text = "v" + StringEnum.appVersion;
        }

        /// <summary>
        /// 跳转到应用市场
        /// </summary>
        public void JumpBtnOnClick()
        {
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? StringURL.iosAppPath : StringURL.androidAppPath);
        }
    }
}
