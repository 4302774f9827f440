/*
 * A privacy tip that tints its confirm button with the app colour and puts the display name
 * wherever the text says "XXX".
 */
using UnityEngine;
using selsatra;
using UnityEngine.UI;
using SimulateAcc;
using LitJson;

public class PrivacyPolicyTip : TipsBase
{
	public Image sureBtn;
	public Text content;

    public override void Show(params object[] os)
    {
        base.Show(os);
		sureBtn.color = StringEnum.appColor;
		content.text = content.text.Replace("XXX", StringEnum.appDisplayName);
    }

}
