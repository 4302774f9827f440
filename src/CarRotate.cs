using UnityEngine;
using UnityEngine.SceneManagement;

public class CarRotate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {    
        if (SceneManager.GetSceneByName("Garage").IsValid())
        {
            // Spins about world up while any scene named Garage is loaded, not only when it is the
            // active scene.
            transform.RotateAround(Vector3.up, Time.deltaTime * 0.2f);
        }
    }
}
