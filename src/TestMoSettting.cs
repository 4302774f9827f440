using UnityEngine;

/// <summary>
/// Forces 3D mode on start, for testing the settings panel.
/// </summary>
public class TestMoSettting : MonoBehaviour
{   
    // Start is called before the first frame update
    void Start()
    {
        SDKController.Is3DMode = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
