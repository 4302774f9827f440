using UnityEngine;

/// <summary>
/// Shape of the user info JSON read by LitJson; field names must match the server keys.
/// </summary>
public class UserData
{
    public string nickname;//昵称
    public string head_pic;//头像
    public string mobile;//手机号
    public int mode;//是否有手机号 1是 0否
}
/// <summary>
/// Wrapper matching the outer "info" object of the user info reply.
/// </summary>
public class UserInfo
{
    public UserData info;
}
