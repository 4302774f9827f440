/*
 * Drives a button that switches the shared 2D/3D mode flag in SDKController and swaps the button
 * sprite to match. On enable it restores the saved mode from PlayerPrefs, if a value exists, and
 * wires the click handler. Turning 3D on first asks the network whether 3D is active and shows the
 * activation panel if not, while turning it off takes effect at once. A static instance lets the
 * static MoveDown handler from UIManager shift the button's parent.
 */
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class _3DModeToggle : MonoBehaviour
{
    private Button toggleButton;
    public static string IS3DKEY = "IS3DKEY";
    public Text text;
    private Sprite Sprite2D;
    private Sprite Sprite3D;
    private Sprite tex2D;
    private Sprite tex3D;
    public static _3DModeToggle inst;

    private void OnEnable()
    {
        StartCoroutine(Wait2Hide());
        inst = this;
        Heaven_Stair.UIManager.MoveDown += MoveDown;
        // The sprites are loaded by name from a Resources folder, and SetIs3D assigns whichever
        // one matches the mode.
        tex2D = Resources.Load<Sprite>("2D");
        tex3D = Resources.Load<Sprite>("3D");
        StartCoroutine(Wait2Hide());
        toggleButton = GetComponent<Button>();
   
        if (toggleButton)
        {
            Loading.ShowLoading(true);
            Scene currentScene = SceneManager.GetActiveScene();

            // Without a saved key, the button sprite and SDKController.Is3DMode are left as they
            // were.
            if (PlayerPrefs.HasKey(IS3DKEY))
            {
                if (PlayerPrefs.GetInt(IS3DKEY) == 1)
                {
                    SetIs3D(true);
                    SDKController.Is3DMode = true;
                }
                else
                {
                    SetIs3D(false);
                    SDKController.Is3DMode = false;
                }
            }
            toggleButton.onClick.AddListener(() =>
            {
                // The new mode is the inverse of the shared flag read at click time, so it stays
                // correct even if another script changed it.
                bool is3DMode = !SDKController.Is3DMode;
                if (is3DMode)
                {
                    selsatra.SystemNetwork.Get3DActive(null, (isAct) =>
                    {
                        if (isAct)
                        {
                            On3DModeClick(is3DMode, ref currentScene);
                        }
                        else
                        {
                            Debug.Log("IsAct" + isAct.ToString());
                            MoSetting.ShowActivePanel();
                        }
                    });
                }
                else
                {
                    On3DModeClick(is3DMode, ref currentScene);
                }

            });
            Loading.ShowLoading(false);
        }
        else
        {
            Debug.Log("toggle is null");
        }
    }
    public void On3DModeClick(bool is3DMode, ref Scene currentScene)
    {
        SetIs3D(is3DMode);
        SDKController.Is3DMode = is3DMode;
    }
    private void OnDisable()
    {
        Heaven_Stair.UIManager.MoveDown -= MoveDown;
        if (toggleButton)
        {
            // Clearing listeners stops a later re-enable from adding a second click handler.
            toggleButton.onClick.RemoveAllListeners();
        }
    }
    // Start is called before the first frame update
    void Awake()
    {

    }
    public static void MoveDown(bool isDown)
    {
        Debug.Log("move");
        // This depends on inst, which OnEnable sets. Each call with true moves the parent 80 units
        // further down, so repeated calls add up.
        RectTransform parentRect = inst.transform.parent.gameObject.GetComponent<RectTransform>();
        Vector3 pos = inst.transform.parent.GetComponent<RectTransform>().position;
        if (isDown)
        {
            parentRect.position = new Vector3(pos.x, pos.y - 80, pos.z);
            
        }
        else
        {
            parentRect.position = new Vector3(pos.x, pos.y, pos.z);
        }
    }
    public void SetIs3D(bool Is3D)
    {
      
        // A destroyed button or image raises MissingReferenceException, which the catch logs
        // instead of throwing.
        try
        {
            Image image = toggleButton?.GetComponent<Image>();
            if (Is3D)
            {
                image.sprite = tex3D;
            }
            else
            {
                image.sprite = tex2D;
            }
            image.SetNativeSize();
        }
        catch (MissingReferenceException missingreferenceexception)
        {
            Debug.Log(missingreferenceexception);
        }
    }
    /// <summary>
    /// Hides the hint text five seconds after the coroutine starts.
    /// </summary>
    public System.Collections.IEnumerator Wait2Hide()
    {
        yield return new WaitForSeconds(5f);
        if (text)
        {
            text.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
