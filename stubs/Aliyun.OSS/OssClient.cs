// Stand-in for the Aliyun OSS SDK storing objects as files under $OSS_FOLDER (default <temp>/oss)/<bucket>/<key>.
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.OSS;

public sealed class PutObjectResult { }

public sealed class ObjectMetadata { }

public class OssClient
{
    readonly string accessKeyId, accessKeySecret;

    /// <summary>
    /// This stub ignores endpoint, unlike the real OssClient, which sends every request there.
    /// </summary>
    public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
    {
        this.accessKeyId = accessKeyId;
        this.accessKeySecret = accessKeySecret;
    }

    static string PathOf(string bucketName, string key)
    {
        var root = Environment.GetEnvironmentVariable("OSS_FOLDER");
        return Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "oss") : root, bucketName, key);
    }

    public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
    {
        using var s = File.OpenRead(fileToUpload);
        return PutObject(bucketName, key, s);
    }

    public PutObjectResult PutObject(string bucketName, string key, Stream content)
    {
        var path = PathOf(bucketName, key);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var file = File.Create(path);
        content.CopyTo(file);
        return new PutObjectResult();
    }

    public Uri GeneratePresignedUri(string bucketName, string key, DateTime expiration)
    {
        var expires = (long)Math.Clamp((expiration.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds, 0, int.MaxValue);
        var sig = Convert.ToBase64String(HMACSHA1.HashData(Encoding.UTF8.GetBytes(accessKeySecret ?? ""),
            Encoding.UTF8.GetBytes($"GET\n\n\n{expires}\n/{bucketName}/{key}")));
        return new Uri($"{new Uri(PathOf(bucketName, key)).AbsoluteUri}?Expires={expires}&OSSAccessKeyId={Uri.EscapeDataString(accessKeyId ?? "")}&Signature={Uri.EscapeDataString(sig)}");
    }

    public bool DoesObjectExist(string bucketName, string key) => File.Exists(PathOf(bucketName, key));

    public ObjectMetadata GetObjectMetadata(string bucketName, string key)
    {
        var path = PathOf(bucketName, key);
        if (!File.Exists(path)) throw new FileNotFoundException($"object {bucketName}/{key} does not exist", path);
        // Empty metadata here; the real SDK fills in the object's length, content type and ETag.
        return new ObjectMetadata();
    }
}
