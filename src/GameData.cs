using System.Collections.Generic;

public class ProductInfo
{
    public string productName;
    public string iosurl;
    public string androidurl;
    public string AndroidMengKey;
}

/// <summary>
/// The product table: each app name with its display name, store links and analytics key.
/// </summary>
public static class GameData
{
    static Dictionary<string, ProductInfo> products = new Dictionary<string, ProductInfo>()
    {
        { "game", new ProductInfo { productName = "Stair Game", iosurl = "https://appmarket.example/ios/game", androidurl = "https://appmarket.example/android/game", AndroidMengKey = "analytics-key-game" } },
    };

    public static string GetAppName()
    {
        return "game";
    }

    public static ProductInfo GetGameDataInfo()
    {
        return GetGameDataInfo(GetAppName());
    }

    /// <summary>
    /// Null for an app that is not in the table.
    /// </summary>
    public static ProductInfo GetGameDataInfo(string appName)
    {
        ProductInfo info;
        return products.TryGetValue(appName, out info) ? info : null;
    }
}
