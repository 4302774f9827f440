/*
 * A privacy consent panel shown until the player accepts. Accepting hides it and stores
 * IsAcceptKey in PlayerPrefs, which InitSetting also checks before skipping the choice scene. A
 * second button opens the "Info" page with the full policy text, and its back button closes that
 * page again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicy : MonoBehaviour
{
    public static string IsAcceptKey = "IsAcceptKey";

    Button AcceptBtn, _PrivateProcyBtn;

    public Transform info;
    Button _PrivateBtn,_BackBtn;
    Transform PanelBtn;

    public Text content;
    public string contentStr;

    void Awake()
    {
        // Only the presence of the key is checked, so any stored value counts as accepted.
        if (PlayerPrefs.HasKey(IsAcceptKey))
        {
            gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        AcceptBtn = transform.Find("Panel/AcceptBtn").GetComponent<Button>();
        _PrivateProcyBtn = transform.Find("Panel/PrivateProcyBtn").GetComponent<Button>();
        PanelBtn = transform.Find("Panel");
        info = transform.Find("Info");
        content = info.transform.Find("Image/Scroll View/Viewport/Text").GetComponent<Text>();
        contentStr = content.text;

        ProductInfo gameDataInfo = GameData.GetGameDataInfo(GameData.GetAppName());
        // Replaces every occurrence of the fixed product name with the current product's name; if
        // the text does not contain it, nothing changes.
        contentStr = contentStr.Replace("3D隧道赛车", gameDataInfo.productName);
        content.text = contentStr;

        _BackBtn = info.transform.Find("BackBtn").GetComponent<Button>();
        _BackBtn.onClick.AddListener(On_BackBtnClick);




        AcceptBtn.onClick.AddListener(OnAcceptClick);
        _PrivateProcyBtn.onClick.AddListener(On_PrivateProcyBtnClick);

        // The policy page starts hidden until its button is pressed.
        info.gameObject.SetActive(false);
    }

    private void On_BackBtnClick()
    {
        Debug.Log("On_BackBtnClick");
        info.gameObject.SetActive(false);
    }

    private void On_PrivateProcyBtnClick()
    {
        Debug.Log("On_PrivateProcyBtnClick");

        info.gameObject.SetActive(true);
    }

    void OnAcceptClick()
    {
        Debug.Log("OnAcceptClick");
        gameObject.SetActive(false);
        // The stored value 1 does not matter to the checks, which only test for the key.
        PlayerPrefs.SetInt(IsAcceptKey, 1);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
