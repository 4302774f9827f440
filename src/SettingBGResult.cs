/*
 * Plain data holder pairing an image string with an integer status.
 */
using UnityEngine;

public class SettingBGResult
{
    public string img;
    public int status;
}
