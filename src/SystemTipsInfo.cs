/*
 * Shapes that SystemTipPanel parses notice replies into with LitJson.
 */
using UnityEngine;

public class SystemTipsInfo
{
    public SystemTipData[] list;
}

public class SystemTipData
{
    public string title;
    public string add_time;//创建时间
    public string content;
}
