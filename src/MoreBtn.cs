/*
 * A "more" button that opens the settings panel. Awake adds a child "tip" image sized from the
 * button's width and registers it with GetMoreAppURLMgr. On the first Start of any MoreBtn in a
 * run, it waits one second and then shows the update prompt if selsatra reports that one is
 * needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoreBtn : MonoBehaviour
{
    GameObject tipGo;
    /// <summary>
    /// Static, so across all MoreBtn instances and scene loads the delayed update check is
    /// scheduled once per run.
    /// </summary>
    private static bool IsUpdate = false;

    void Awake()
    {
        float width = this.GetComponent<RectTransform>().rect.width;
        // Scale is relative to a 120-unit-wide button, so a width of 240 gives 2 and a tip scale
        // of 0.4.
        float scale = width / 120;
        transform.Find("Text")?.gameObject.SetActive(false);

        Sprite sprite = Resources.Load<Sprite>("tip");
        tipGo = new GameObject("tip");
        Image image = tipGo.AddComponent<Image>();
        image.sprite = sprite;
        image.transform.SetParent(this.gameObject.transform);
        // Places the tip at 0.55 × width right of and above the button's pivot; for width 120 that
        // is (66, 66).
        image.transform.localPosition = new Vector3(width * 1.1f / 2, width * 1.1f / 2, 0);
        image.transform.localScale = new Vector3(0.2f * scale, 0.2f * scale, 0.2f * scale);
        SimulateAcc.GetMoreAppURLMgr.RegisterMoreIcon(tipGo);
    }

    // Start is called before the first frame update
    void Start()
    {
        Sprite sprite = Resources.Load<Sprite>("more");
        GetComponent<Image>().sprite = sprite;

        GetComponent<Button>().onClick.AddListener(() =>
        {
            MoSetting.OpenMoSettingView();
        });

        if (!IsUpdate)
        {
            IsUpdate = true;
            StartCoroutine(wait2Update());
        }
    }

    IEnumerator wait2Update()
    {
        yield return new WaitForSeconds(1);
        // The one-second delay runs on this button, so the check is lost if the button is
        // destroyed first.
        GetUpdateTip();
    }

    public static void GetUpdateTip()
    {
        ProductInfo gameDataInfo = GameData.GetGameDataInfo();
        if (selsatra.StringEnum.needUpdate)
        {
            selsatra.CanvasPageBase<selsatra.TipsPage>.Instance.SetCommomTip(selsatra.TipType.AppUpdate, gameDataInfo.androidurl, gameDataInfo.iosurl);
        }
    }


    // Update is called once per frame
    void Update()
    {
    }
}
