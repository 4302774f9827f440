/*
 * Generic singleton base for UI pages. Instance first looks for an existing T in the scene; if
 * there is none, it instantiates the prefab named after T under PluginCanvas. Subclasses override
 * Init for setup and LowUpdate for work that runs every few frames. Show and Close toggle the page
 * together with its optional depth object.
 */
using UnityEngine;

namespace selsatra
{
    public class CanvasPageBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        //声明为_instance
        public static T _instance;

        public GameObject ownDepthObj;
        public int interval=10;//LowUpdate频率
        

        private int timeNum;
        //声明静态Instance
        public static T Instance
        {
            get
            {
                if (CanvasPageBase<T>._instance == null)
                {
                    CanvasPageBase<T>._instance = FindObjectOfType(typeof(T)) as T;
                    if (CanvasPageBase<T>._instance == null)
                        CanvasPageBase<T>._instance = CreatePageOfName().GetComponent<T>();
                }
                return CanvasPageBase<T>._instance;
            }
        }

        private void Awake()
        {
            Init();
        }
        public virtual void Init()
        {

        }
        private void Update()
        {
            timeNum++;
            // With interval 10, timeNum climbs to 11 before LowUpdate runs, so LowUpdate fires
            // every 11 frames.
            if (timeNum > interval)
            {
                timeNum = 0;
                LowUpdate();
            }
        }
        public virtual void LowUpdate()
        {
        }

        /// <summary>
        /// create the corrsponding object of the name of script
        /// </summary>
        /// <returns></returns>
        public static GameObject CreatePageOfName()
        {
            // The prefab must sit in Resources under Prefabs/UI with the same name as T and carry
            // a CanvasPageBase<T> component; otherwise the GetComponent calls below return null.
            var go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + typeof(T).Name));
            go.transform.parent = PluginCanvas.Instance.transform;
            go.transform.localScale = Vector3.one;
            go.name = typeof(T).Name;
            RectTransform rt = go.GetComponent<RectTransform>();
            // Zero offsets stretch the page to fill its parent.
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
            go.GetComponent<CanvasPageBase<T>>().Init();
            return go;
        }

       
        /// <summary>
        /// 显示UI
        /// </summary>
        public virtual void Show()
        {
            // LowUpdate runs before activation so the page shows refreshed content on its first
            // visible frame.
            LowUpdate();
            this.gameObject.SetActive(true);
            if (ownDepthObj!=null)
                ownDepthObj.SetActive(true);
            if(PluginCanvas.Instance !=null)
                PluginCanvas.Instance.SetCanvasScaler(-1);
        }
        /// <summary>
        /// 隐藏UI
        /// </summary>
        public virtual void Close()
        {
            this.gameObject.SetActive(false);
            if (ownDepthObj != null)
                ownDepthObj.SetActive(false);
            if (PluginCanvas.Instance != null)
                PluginCanvas.Instance.SetCanvasScaler(-1);
        }
    }
}
