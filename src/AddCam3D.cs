using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddCam3D : MonoBehaviour
{
    public GameObject Cam3D;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        Instantiate(Cam3D);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
