/*
 * Wires three UI controls under this object to the object tagged "Player". A toggle turns its
 * CarRotate spin on or off, and a scale slider sets its uniform scale. While the Garage scene is
 * loaded, a distance slider computes a point in front of the main camera and freezes the player's
 * Rigidbody. Each handler looks the player up again and does nothing when none is found.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControllView : MonoBehaviour
{
    Toggle rotateToggle;
    Slider distanceSlider;
    Slider ScaleSlider;

    public Vector3 nextPos;
    // Start is called before the first frame update
    void Start()
    {
        // The children "Toggle", "Slider" and "ScaleSlider" must exist; otherwise Find returns
        // null and the GetComponent call throws.
        rotateToggle = transform.Find("Toggle").GetComponent<Toggle>();
        rotateToggle.onValueChanged.AddListener(OnRotateChange);
        distanceSlider = transform.Find("Slider").GetComponent<Slider>();
        distanceSlider.onValueChanged.AddListener(OnDistanceChange);

        ScaleSlider = transform.Find("ScaleSlider").GetComponent<Slider>();
        ScaleSlider.onValueChanged.AddListener(OnScaleChange);
    }

    private void OnScaleChange(float value)
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player)
        {
            // One slider value goes to all three axes, so 0.5 gives a scale of (0.5, 0.5, 0.5).
            player.transform.localScale = Vector3.one * value;
        }
    }

    private void OnDistanceChange(float value)
    {
        if (SceneManager.GetSceneByName("Garage").isLoaded)
        {
            // The point lies 10 × value units along the camera's forward axis, so a value of 0.3
            // puts it 3 units ahead. Only nextPos is set; the player is not moved here.
            nextPos = Camera.main.transform.position + Camera.main.transform.forward * 10 * value;
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player)
            {
                // FreezeAll stops physics from moving or rotating the player; the player needs a
                // Rigidbody or this line throws.
                player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    private void OnRotateChange(bool IsRotate)
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player)
        {
            CarRotate carRotate = player.GetComponent<CarRotate>();
            if (carRotate)
            {
                carRotate.enabled = IsRotate;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
