using UnityEngine;
using UnityEngine.UI;

public class ExitGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.Quit();
			int xx = 0;
			int xx1 = 4 / xx;
			GameObject gg = GameObject.Find(null);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
