/*
 * Uploads files, strings or byte arrays to one fixed OSS bucket through the Aliyun OSS SDK, and
 * looks up signed download URLs for stored objects. Every public method builds its own OssClient
 * from the static endpoint and key fields, so no client state is shared between calls. Each
 * UpLoadData overload uploads, then calls GetObject to read back a signed URL. It returns an empty
 * string when the upload throws or the object is not found afterwards, and callers treat that
 * empty string as failure.
 */
using Aliyun.OSS;
using System;
using System.IO;
using UnityEngine;

public static class AliyOss
{
    /// <summary>
    /// Endpoint, bucket and key pair are read by every method here, so changing them redirects all
    /// uploads and lookups.
    /// </summary>
    static string endpoint = "oss-cn-shenzhen.aliyuncs.com";
    static string bucketName = "YOUR_BUCKET_NAME";
    static string accessKeyId = "YOUR_ACCESS_KEY_ID";
    static string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
    /// <summary>
    /// 创建对象，id需唯一
    /// </summary>
    public static void Upload(string objectName,string localFilename)
    {
        // Object names are keys in the bucket, so uploading under an existing name overwrites that
        // object.
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        try
        {
            // 上传Object。强烈建议通过PutObject上传Object
            client.PutObject(bucketName, objectName, localFilename);
            // DateTime.MaxValue is passed as the expiry of the signed URL, which is only logged
            // here.
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
            Debug.Log("已经上传资源:" + uri.AbsoluteUri);
            GetObject(objectName);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    public static string UpLoadData(string objectName, string str)
    {
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        Debug.Log("localFilename:" + str);
        try
        {
            // The string goes to the PutObject overload that takes a local file path, so str names
            // a file rather than holding the content.
            client.PutObject(bucketName, objectName, str);
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
            string imageURL = "";
            GetObject(objectName, out imageURL); return imageURL;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
        // This line is reached only when PutObject or the lookup throws; the message is logged and
        // an empty URL is returned.
        return "";
    }
    public static string UpLoadData(string objectName, byte[] bytes)
    {
        // The whole byte array is wrapped in a stream and uploaded as the object's content.
        MemoryStream memoryStream = new MemoryStream(bytes);
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        try
        { 
             client.PutObject(bucketName, objectName,memoryStream);
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
            string imageURL = "";
            GetObject(objectName, out imageURL); return imageURL;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
        return "";
    }

    public static void AliyunOssIma(string objectName, string str)
    {
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        Debug.Log("localFilename:" + str);
        try
        {
            client.PutObject(bucketName, objectName, str);
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
            Debug.Log(uri);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    /// <summary>
    /// 获取对象
    /// </summary>
    public static void GetObject(string objectName, out string URL)
    {
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        // URL is set before the existence check so the out value is empty whenever the object is
        // missing.
        URL = "";
        if (client.DoesObjectExist(bucketName, objectName))
        {
            var objInfo = client.GetObjectMetadata(bucketName, objectName);
            // 生成授权URL，可以让用户不用安装oss客户端工具直接从该URL下载图片资源到本地
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
            URL = uri.ToString();
            Debug.Log(uri);
            Debug.Log("   cg");
        }
        else
        {
            Debug.Log("no   cg");
        }

    }
    public static void GetObject( string objectName)
    {
        OssClient client = new OssClient(endpoint, accessKeyId, accessKeySecret);
        if (client.DoesObjectExist(bucketName, objectName))
        {
            // 生成授权URL，可以让用户不用安装oss客户端工具直接从该URL下载图片资源到本地
            var uri = client.GeneratePresignedUri(bucketName, objectName, DateTime.MaxValue);
        }
        else
        {
            Debug.Log("no   cg");
        }

    }
}
