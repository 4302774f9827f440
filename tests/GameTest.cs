using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine: new data folder, default screen, a closed backend address unless asked.</summary>
public abstract class GameTest : IDisposable
{
    protected const string ClosedBackend = "http://127.0.0.1:1";
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "unity-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("OSS_FOLDER", Path.Combine(DataPath, "oss"));
        Environment.SetEnvironmentVariable("UNITY_BACKEND", ClosedBackend);
        foreach (var name in new[] { "UNITY_SCREEN", "UNITY_APP_VERSION", "UNITY_PLATFORM", "UNITY_PHOTO", "UNITY_DEVICE_ID" })
            Environment.SetEnvironmentVariable(name, null);
        Engine.Reset();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>Sets a private or public static field of a game class, as a new process would have it.</summary>
    protected static void SetStatic(Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);

    /// <summary>A scene object with the given component, as a scene would hold it.</summary>
    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
