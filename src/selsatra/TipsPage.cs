/*
 * Central entry point for popup tips. SetCommomTip looks up a tip by the name StringEnum.tipUIName
 * gives for its TipType, picking the portrait or landscape panel from the current screen shape,
 * and calls that tip's Show with the caller's arguments. Children without a TipsBase component are
 * simply activated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace selsatra
{
    /// <summary>
	/// 提示页面
	/// </summary>
    public class TipsPage : CanvasPageBase<TipsPage>
    {
        public Transform VerticalPanel;
        public Transform HorizontalPanel;
        private bool mIsPortrait = false;
        public override void Init()
        {
            base.Init();
            SelectType();
        }

        /// <summary>
        /// 选择场景类型
        /// </summary>
        private void SelectType()
        {
            //宽适配
            if (Screen.width < Screen.height)
            {
                mIsPortrait = true;
            }
            else
            {
                mIsPortrait = false;
            }
        }

        /// <summary>
        /// 设置提示
        /// </summary>
        /// <param name="uiType"></param>
        /// <param name="os"></param>
        public void SetCommomTip(TipType uiType, params object[] os)
        {
            SelectType();
            Transform tipTrans;
            // Buy3DShow always comes from the vertical panel because that tip turns the screen to
            // portrait. Its bool argument is the orientation to restore and defaults to the
            // current screen shape.
            if (uiType == TipType.Buy3DShow)
            {
                tipTrans = VerticalPanel.Find(StringEnum.tipUIName[uiType]);
                if (os != null && os.Length != 0)
                {
                    ShowTips(tipTrans, (bool)os[0]);
                }
                else
                {
                    ShowTips(tipTrans, mIsPortrait);
                }
            }
            else
            {
                if (mIsPortrait)
                {
                    tipTrans = VerticalPanel.Find(StringEnum.tipUIName[uiType]);
                }
                else
                {
                    tipTrans = HorizontalPanel.Find(StringEnum.tipUIName[uiType]);
                }
                // Passing os straight through as the params array forwards the caller's arguments
                // unchanged instead of wrapping them in another array.
                ShowTips(tipTrans, os);
            }
        }

        private static void ShowTips(Transform tip, params object[] os)
        {
            // A name not found under the panel is ignored without any message.
            if (tip != null)
            {
                TipsBase tipsBase = tip.GetComponent<TipsBase>();
                if (tipsBase != null)
                {
                    tipsBase.Show(os);
                }
                else
                {
                    if(PluginCanvas.Instance != null)
                        PluginCanvas.Instance.SetCanvasScaler(-1);
                    tip.gameObject.SetActive(true);
                }
            }
        }
    }
}
