/*
 * Lets the user pick a photo, frame it inside a fixed square on screen and save that square as
 * their icon. Start opens the native picker, whose callback shows the image sized to fill the
 * square, and UIDragAndZoom on that image handles moving and zooming. On confirm, the mask is
 * hidden and a coroutine reads the screen pixels inside the square, uploads them as a PNG through
 * AliyOss, and sends the resulting address with the icon change request. Init must have supplied
 * the target Image, which the response handler updates before the panel destroys itself.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VisualProgramme;
using VisualProgramme.EventHandler;
public class AndroidCamera : MonoBehaviour
{
    public const string ANDROIDCAMERA_PATH = "UIPrefabs/AndroidCamera";
    public RectTransform mSelectRange;
    public Image mCutImage;
    public GameObject mLoad;
    private Image mIcon;
    public GameObject mMask;
    public RectTransform mCutPicTran;
    private Vector2 mLeftUpPos;
    private Vector2 mRightDownPos;
    private int mPicSize = 1010;
    private string mUserID = "test";
    private  Sprite mSprite;
    void Start()
    {
        // The square is mPicSize wide and centred on screen, using integer halves. On a 1080x1920
        // screen it spans x 35 to 1045 and y 455 to 1465.
        mLeftUpPos = new Vector2(Screen.width / 2 - mPicSize / 2, Screen.height / 2 + mPicSize / 2);
        mRightDownPos = new Vector2(Screen.width / 2 + mPicSize / 2, Screen.height / 2 - mPicSize / 2);
        OnPhotoClick();
    }
    public void Init(Image icon, string userID)
    {
        mIcon = icon;
        mUserID = userID;
    }
    public void OnPhotoClick()
    {
        NativeCall.OpenPhoto(ChangeSelectImage);
    }

    public void ChangeSelectImage(Texture2D texture)
    {
        mCutImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        mCutImage.SetNativeSize();
        float picWidth;
        float picHeight;
        // The shorter side of mCutPicTran becomes mPicSize and the longer side keeps the ratio. For
        // example, 2000x1000 becomes 2020x1010.
        if (mCutPicTran.sizeDelta.x > mCutPicTran.sizeDelta.y)
        {
            picWidth = mCutPicTran.sizeDelta.x / mCutPicTran.sizeDelta.y * mPicSize;
            picHeight = mPicSize;
            mCutPicTran.sizeDelta = new Vector2(picWidth, picHeight);
        }
        else
        {
            picHeight = mCutPicTran.sizeDelta.y / mCutPicTran.sizeDelta.x * mPicSize;
            picWidth = mPicSize;
            mCutPicTran.sizeDelta = new Vector2(picWidth, picHeight);
        }
        mCutImage.gameObject.GetComponent<UIDragAndZoom>().SetIamgeSize(picWidth, picHeight);
        mCutImage.gameObject.SetActive(true);
    }


    public void OnOkSelectClick()
    {
        mMask.SetActive(false);
        StartCoroutine("GetCapture");
    }

    public void OnReturnClick()
    {
        Destroy(gameObject);
    }

    public delegate void SelectPicEvent(Sprite sprite);
    public static event SelectPicEvent SelectPicEventHandle;

    IEnumerator GetCapture()
    {
        // Reading after the frame is drawn captures a frame rendered with the mask already hidden.
        yield return new WaitForEndOfFrame();
        Texture2D result = new Texture2D(mPicSize, mPicSize, TextureFormat.RGB24, false);//创建纹理，大小可根据实际需要修改，TextureFormat.RGB24不包含Alpha 
        // ReadPixels uses a bottom-left origin, so the lower corner's y is where the rectangle
        // starts.
        result.ReadPixels(new Rect(mLeftUpPos.x, mRightDownPos.y, mPicSize, mPicSize), 0, 0, true);
        result.Apply();
        byte[] bytes = ImageConversion.EncodeToPNG(result); //将图片信息编码为字节信息
        // Compression comes after encoding, so the uploaded PNG holds the uncompressed pixels.
        result.Compress(false);
        mMask.SetActive(true);
        mLoad.SetActive(true);
        // The object name is built from the user id, so each new icon replaces that user's
        // previous upload.
        string url = AliyOss.UpLoadData("DismantlingArt/Icons/" + mUserID + ".png", bytes);
        // A failed upload gives an empty string: nothing is sent and the panel stays open.
        if (string.IsNullOrEmpty(url))
        {
            mLoad.SetActive(false);
            yield break;
        }
        // The signed query string is dropped so only the object address is stored.
        url = url.Split('?')[0];
        SettingHttpRequest.Instance.ModifyIcon(HandleHttpRequest_ModifyIcon, url);
        mSprite= Sprite.Create(result, new Rect(0, 0, result.width, result.height), new Vector2(0.5f, 0.5f));
    }
    private void HandleHttpRequest_ModifyIcon(EventBase eb)
    {
        HttpPack pack = (HttpPack)eb.eventValue;
        mLoad.SetActive(false);
        // Only a zero result code applies the new sprite and closes the panel; otherwise the
        // loader hides and the panel stays open.
        if (pack.result.code == 0)
        {
            mIcon.sprite= mSprite;
            Destroy(gameObject);
        }
    }
}
