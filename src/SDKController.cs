using UnityEngine;

/// <summary>
/// The 2D/3D display mode: kept in PlayerPrefs under Wait2LoadLobby.IS3DKEY (1 is 3D) and switched on the
/// device through the 3D display SDK. As a component it applies the stored mode when it starts.
/// </summary>
public class SDKController : MonoBehaviour
{
    public static bool Is3DMode
    {
        get { return PlayerPrefs.GetInt(Wait2LoadLobby.IS3DKEY, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(Wait2LoadLobby.IS3DKEY, value ? 1 : 0);
            Switch3D(value);
        }
    }

    void Start()
    {
        Switch3D(Is3DMode);
    }

    static void Switch3D(bool is3D)
    {
        AndroidJavaObject s3dApi = new AndroidJavaObject("com.vstar3d.S3DApi.S3DApi");
        s3dApi.Call("switch3D", is3D);
    }
}
