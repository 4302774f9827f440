// Stand-in for the Umeng analytics SDK: each call is recorded in Calls and printed as "Umeng: <call>".
namespace Umeng;

public static class Analytics
{
    public static readonly List<string> Calls = new();

    static void Record(string call)
    {
        lock (Calls) Calls.Add(call);
        Console.WriteLine("Umeng: " + call);
    }

    public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Record($"StartWithAppKeyAndChannelId({appKey},{channelId})");
    public static void SetLogEnabled(bool value) => Record($"SetLogEnabled({value})");
    public static void onPause() => Record("onPause()");
    public static void onResume() => Record("onResume()");
    public static void onKillProcess() => Record("onKillProcess()");
}
