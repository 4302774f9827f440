/*
 * A popup loaded from the "DetectView" resource. "Know" closes it, and "Download" first opens url
 * in the browser. Both buttons destroy the whole instantiated prefab, which is the parent of the
 * object carrying this component; inst points to the most recently woken instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetectView : MonoBehaviour
{
    private Button Know;

    private Button Download;
    public static DetectView inst;
    public string url = "https://apps.apple.com/cn/app/3d%E9%A5%AD/id1442423874";
    void Awake()
    {
        inst = this;
    }

    public void IsOpenView(bool IsOpen)
    {
        inst.gameObject.SetActive(IsOpen);
    }
    // Start is called before the first frame update
    void Start()
    {
        Know = transform.Find("Know").GetComponent<Button>();
        Download = transform.Find("Download").GetComponent<Button>();
        Know.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            // Destroying the parent also removes this object, because this object is its child.
            Object.DestroyImmediate(gameObject.transform.parent.gameObject);            
        });

        Download.onClick.AddListener(() =>
        {
            Application.OpenURL(url);

            gameObject.SetActive(false);
            Object.DestroyImmediate(gameObject.transform.parent.gameObject);
        });
    }

    public static void OpenView()
    {
        // The prefab root is instantiated and the component is added to its "DetectView" child, so
        // Awake and Start run on that child.
        GameObject go = Instantiate(Resources.Load("DetectView")) as GameObject;
        go.transform.Find("DetectView").gameObject.AddComponent<DetectView>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
