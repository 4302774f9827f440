/*
 * Base panel for tips: Awake runs Init once, Update calls LowUpdate every few frames, Show
 * refreshes then activates the object and rescales the canvas, Close deactivates.
 */
using UnityEngine;

namespace selsatra
{
    public class TipsBase : MonoBehaviour
    {
        /// <summary>
        /// 低频轮训
        /// </summary>
        public int interval = 10;
        int timeNum;
        private void Awake()
        {
            Init();
        }
        public virtual void Init() { }
        void Update()
        {

            // Pre-increment then strict compare: with interval 10, LowUpdate runs once every 11
            // frames.
            if (++timeNum > interval)
            {
                timeNum = 0;
                LowUpdate();
            }
        }
        public virtual void LowUpdate() { }

        public virtual void Show(params object[] os)
        {
            // Refreshes content before activation, since Update ticks only while the object is
            // active.
            LowUpdate();
            gameObject.SetActive(true);

            //适配
            if (PluginCanvas.Instance != null)
            {
                PluginCanvas.Instance.SetCanvasScaler(-1f);
            }
        }
        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
