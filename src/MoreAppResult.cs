/*
 * Plain data holder with a single public link string.
 */
using UnityEngine;

public class MoreAppResult
{
    public string link;
}
