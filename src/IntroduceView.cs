using UnityEngine;
using UnityEngine.UI;

public class IntroduceView : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        transform.Find("BackBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            Object.Destroy(gameObject);
        });
    }

    /// <summary>
    /// Needs an active MoSetting object in the scene; the view is parented under it.
    /// </summary>
    public static void OpenView()
    {
        GameObject MoSetting = GameObject.Find("MoSetting");
        GameObject go = Instantiate(Resources.Load("IntroduceView"), MoSetting.transform) as GameObject;
        go.AddComponent<IntroduceView>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
