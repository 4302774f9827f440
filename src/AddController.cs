using System.Collections;
using UnityEngine;

public class AddController : MonoBehaviour
{
    // Start is called before the first frame update
    IEnumerator Start()
    {
        // SDKController is added at the end of the first frame, after Start has run on other
        // objects.
        yield return new WaitForEndOfFrame();
        gameObject.AddComponent<SDKController>();

    }

    // Update is called once per frame
    void Update()
    {

    }
}
