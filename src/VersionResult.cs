using UnityEngine;

/// <summary>
/// JSON shape of the version reply; field names must match its keys. The settings canvas shows its update button
/// only when verify is 1 and latest differs from the running version.
/// </summary>
public class VersionResult
{
    public int verify;//是否强制 0为不强制 1为强制
    public string latest;//最新版本
}
