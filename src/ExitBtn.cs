using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExitBtn : MonoBehaviour
{
    Button btn;

    public static string CurrentSceneName;

    // Start is called before the first frame update
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            // Records the scene that was active before the pools are torn down.
            CurrentSceneName = SceneManager.GetActiveScene().name;
            // The ?. skips the call when no Destroy handler has been registered.
            LightDev.Pool.PoolsManager.Destroy?.Invoke();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
