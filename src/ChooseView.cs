/*
 * Shows a choice between 3D and 2D play. Choosing 2D sets SDKController.Is3DMode to false and
 * loads the main scene. Choosing 3D first asks selsatra.SystemNetwork.Get3DActive whether the
 * device is activated, and opens the activation panel on "Canvas" when it is not. Info and
 * Product3dInfo are the serializable shapes of the remote 3D switch list that Wait2LoadLobby
 * parses.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseView : MonoBehaviour
{
    public Button _3dBtn, _2dBtn;

    public Text content;

    public bool IsDeleteAll = false;
    public void OnDestroy()
    {

    }

    void Awake()
    {
        // The panel hides when the Wait2LoadLobby.IS3DKEY entry already exists in PlayerPrefs, but
        // the button listeners below are still registered.
        if (PlayerPrefs.HasKey(Wait2LoadLobby.IS3DKEY))
        {
            gameObject.SetActive(false);
        }
        transform.Find("BuyBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            AboutUsPanel.ShowAboutPanel();
        });


        _3dBtn.onClick.AddListener(() =>
        {
            selsatra.SystemNetwork.Get3DActive(null, isAct =>
            {
                // Is3DMode is set after HideView, but SceneManager.LoadScene only switches scenes
                // at the end of the frame, so the flag is set before the main scene starts.
                if (isAct)
                {
                    HideView();
                    SDKController.Is3DMode = true;
                    Debug.Log("IsAct" + isAct);
                }
                else
                {
                    Debug.Log("IsAct" + isAct);
                    ActivePanelUI.ShowActivePanel(GameObject.Find("Canvas").transform);
                }
            });
        });

        _2dBtn.onClick.AddListener(() =>
        {
            HideView();
            SDKController.Is3DMode = false;
        });
    }
    public void CheckIsActive()
    {
        selsatra.SystemNetwork.Get3DActive(null, isAct =>
        {
            if (isAct)
            {
                Debug.Log("IsAct" + isAct);
            }
            else
            {
                Debug.Log("IsAct" + isAct);
                DetectView.OpenView();
            }
        });
    }

    /// <summary>
    /// Deactivates the panel, loads build index 2 through InitSetting.Enter2MainScene and forces a
    /// garbage collection.
    /// </summary>
    public void HideView()
    {
        gameObject.SetActive(false);
        InitSetting.Enter2MainScene();
        System.GC.Collect();
    }

    // Update is called once per frame
    void Update()
    {
    }

}

/// <summary>
/// Root of the remote JSON; its list field is matched by name against the JSON key.
/// </summary>
[System.Serializable]
public class Info
{
    public List<Product3dInfo> sProductNameList = new List<Product3dInfo>();
}

[System.Serializable]
public class Product3dInfo
{
    public bool IsShow3D;
    public string ProductNameParam;

    /// <summary>
    /// There is no parameterless constructor, so Json.NET calls this one and binds isShow3D and
    /// productNameParam to the JSON properties by name.
    /// </summary>
    public Product3dInfo(bool isShow3D, string productNameParam)
    {
        this.IsShow3D = isShow3D;
        this.ProductNameParam = productNameParam;
    }
}
