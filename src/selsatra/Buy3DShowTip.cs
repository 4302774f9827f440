/*
 * Turns the screen to portrait before this tip becomes visible, then counts whole seconds while it
 * is open. On return it reports that count, restores the orientation given at show time, and
 * closes once the rotation finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace selsatra
{
    public class Buy3DShowTip : TipsBase
    {
        public Transform content;
        private int timeNum;
        private bool mIsPortrait = true;

        public override void Show(params object[] os)
        {
            content.localPosition = Vector3.zero;
            // The first argument must be a bool that says whether the caller was in portrait. It
            // decides which orientation ReturnBtnOnClick restores.
            mIsPortrait = (bool)os[0];
            PluginCanvas.Instance.ScreenTurn(ScreenOrientation.Portrait, ShowScreenTurnCallback);
        }

        IEnumerator TimingAsyn()
        {
            yield return null;
            timeNum = 0;
            // Adds one per second and stops at 10000. timeNum is reset only when the coroutine
            // starts.
            while (timeNum < 10000)
            {
                yield return new WaitForSeconds(1f);
                timeNum++;
            }
        }

        /// <summary>
        /// 上报时长
        /// </summary>
        public void ReturnBtnOnClick()
        {
            StopCoroutine("TimingAsyn");
            SystemNetwork.AddPageInc(timeNum);

            var o = ScreenOrientation.LandscapeLeft;
            if(mIsPortrait)
            {
                o = ScreenOrientation.Portrait;
            }
            PluginCanvas.Instance.ScreenTurn(o, CloseScreenTurnCallback);
        }

        /// <summary>
        /// 横屏变竖屏的回调函数
        /// </summary>
        public void ShowScreenTurnCallback()
        {
            base.Show();
            StartCoroutine("TimingAsyn");
        }

        /// <summary>
        /// 竖屏变横屏的回调函数
        /// </summary>
        public void CloseScreenTurnCallback()
        {
            Close();
        }
    }
}
