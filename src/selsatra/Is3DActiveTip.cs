/*
 * Colours its two button labels with the app colour when shown. The buy button rotates the screen
 * to portrait and then opens the Buy3DShow tip, passing along the starting orientation so that tip
 * can restore it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace selsatra
{
    public class Is3DActiveTip : TipsBase
    {
        public Text buyBtnTxt; //购买按钮
        public Text okBtnTxt; //知道按钮
        private bool mIsPortrait = true;
        public override void Show(params object[] os)
        {
            base.Show(os);
            buyBtnTxt.color = StringEnum.appColor;
            okBtnTxt.color = StringEnum.appColor;
        }
        //买同款
        public void BuyBtnOnClick()
        {
            // A square screen counts as portrait.
            if ((Screen.width > Screen.height))
            {
                mIsPortrait = false;
            }
            else
            {
                mIsPortrait = true;
            }

            PluginCanvas.Instance.ScreenTurn(ScreenOrientation.Portrait, ScreenTurnCallback);
        }
        //我知道了
        public void OkBtnOnClick()
        {
            Application.OpenURL(StringURL.fansURL);
        }

        public void ScreenTurnCallback()
        {
            CanvasPageBase<TipsPage>.Instance.SetCommomTip(TipType.Buy3DShow, mIsPortrait);
            Close();
        }
    }
}
