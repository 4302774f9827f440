/*
 * Hides the panel on cancel, or opens the stored Android app path on update.
 */
using UnityEngine;

public class UpdatePanelUI : MonoBehaviour
{
    public void OnCancelClick() {
        this.gameObject.SetActive(false);
    }

	public void OnUpdateClick()
	{
		Application.OpenURL(SettingData.mInfo.androidAppPath);
	}
}
