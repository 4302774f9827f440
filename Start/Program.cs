// The host's part and no more: creates the boot object with InitSetting, as the first scene would, and runs the
// engine stand-in's frames in real time until Application.Quit or the seconds given on the command line (default 30).
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
        new GameObject("InitSetting").AddComponent<InitSetting>();
        Engine.RunRealTime(seconds);
    }
}
