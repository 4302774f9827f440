using UnityEngine;

/// <summary>
/// The update button only shows when verify is 1 and latest differs from the running version.
/// </summary>
public class VersionResult
{
    public int verify;//是否强制 0为不强制 1为强制
    public string latest;//最新版本
}
