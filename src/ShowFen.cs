using UnityEngine;
using UnityEngine.UI;

public class ShowFen : MonoBehaviour
{
    public Text text;
    // Start is called before the first frame update
    private void Start()
    { 
        Resolution[] resolutions = Screen.resolutions;//获取当前设备所有可用的分辨率
        // Screen.resolutions is ordered lowest first, so the last entry is the largest.
        Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, true);
        Screen.fullScreen = true;
    }

    // Update is called once per frame
    void Update()
    {
        Time.timeScale = 1f;
        text.text = string.Format("sr{0}*--屏幕宽高screen{1}*{2}", Screen.currentResolution, Screen.width, Screen.height);
    }
}
