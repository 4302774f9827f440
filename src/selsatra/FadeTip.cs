/*
 * Shows a short message that stays fully visible for half a second, then fades its background and
 * text toward transparent until one second has passed, then deactivates itself. Timing uses
 * unscaled time, so it still runs while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace selsatra
{
    public class FadeTip : TipsBase
    {
        public Text OwnText;  //0的文本
        public Text setText;    //提示文本
        public Image mImage;    //提示底图
        private float mTime = 0.5f; //弹出时间
        private float allTime = 1f; //过程时间
        private float mSpeed = 5f; //渐变速度
        private float mTimer = 0;

        void Update()
        {
            mTimer += Time.unscaledDeltaTime;
            if (mTimer > mTime && mTimer < allTime)
            {
                var color = mImage.color;
                // The fade is exponential. At 60 frames per second each frame keeps about 92% of
                // the alpha, so text starting at 1 is near 0.07 when the object is hidden.
                color.a = Mathf.Lerp(color.a, 0, Time.unscaledDeltaTime * mSpeed);
                mImage.color = color;

                var color2 = setText.color;
                color2.a = Mathf.Lerp(color2.a, 0, Time.unscaledDeltaTime * mSpeed);
                setText.color = color2;
            }
            else if (mTimer > allTime)
            {
                this.gameObject.SetActive(false);
            }
        }

        public override void Show(params object[] os)
        {
            base.Show(os);
            // With no arguments, the timer and colours are not reset.
            if (os.Length == 0)
            {
                return;
            }

            SetText(os[0].ToString());

            mTimer = 0;
            var color = mImage.color;
            color.a = 0.5f;
            mImage.color = color;

            var color2 = setText.color;
            color2.a = 1;
            setText.color = color2;
        }

        /// <summary>
        /// 设置显示文本
        /// </summary>
        /// <param name="s"></param>
        public void SetText(string s)
        {
            //宽适配
            OwnText.text = s + "0000";
            setText.text = s;
        }
    }
}
