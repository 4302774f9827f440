/*
 * Dismiss handler hides the panel without destroying it, so it can be shown again.
 */
using UnityEngine;

public class AndroidTipPanel : MonoBehaviour
{
    public void OnKnowClic()
    {
        gameObject.SetActive(false);
    }
}
