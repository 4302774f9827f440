using UnityEngine;

public class Loading : MonoBehaviour
{
    public static Loading inst;
    // Start is called before the first frame update
    void Start()
    {
        Loading.inst = this;
        ShowLoading(false);
    }
    /// <summary>
    /// Does nothing until a Loading instance has run Start and set inst.
    /// </summary>
    public static void ShowLoading(bool IsShow)
    {
        if (Loading.inst)
        {
            Loading.inst.gameObject.SetActive(IsShow);
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
