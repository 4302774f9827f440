/*
 * Holds the splash settings StartUpCanvas reads: the image or video address, the click-through
 * link, and the status (1 shows the splash). It also holds the image and video durations in
 * seconds for the skip countdown, and a loaded texture used when the address is not a video.
 */
namespace selsatra
{
    public class StartUpData
    {
        private string img;
        private string link;
        private int status;
        private int time;
        private int video_time;
        private UnityEngine.Texture imgTexture;

        /// <summary>
        /// 闪屏地址
        /// </summary>
        public string Img { get => img; set => img = value; }
        /// <summary>
        /// 点击跳转地址
        /// </summary>
        public string Link { get => link; set => link = value; }
        /// <summary>
        /// 状态  1显示闪屏，其他不显示
        /// </summary>
        public int Status { get => status; set => status = value; }
        /// <summary>
        /// 时间
        /// </summary>
        public int Time { get => time; set => time = value; }
        /// <summary>
        /// 视频时间
        /// </summary>
        public int Video_time { get => video_time; set => video_time = value; }
        /// <summary>
        /// 图片
        /// </summary>
        public UnityEngine.Texture ImgTexture { get => imgTexture; set => imgTexture = value; }
    }
}
