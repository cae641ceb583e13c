// Stand-in for the Aliyun OSS .NET SDK (Aliyun.OSS.dll): only the members the POS calls (OSSDemo/OSSHelper.cs).
// It never contacts the endpoint it is given. PutObject stores the object as the file <folder>/<bucket>/<key>, where
// <folder> is $OSS_STANDIN_DIR or, when that is unset, "oss" under the program folder; the headers set through
// ObjectMetadata (e.g. x-oss-callback) go beside it in <key>.headers, one "name: value" a line. StreamTransferProgress
// is raised after each block written, as the SDK reports an upload's progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string accessKeyId;
        private readonly string accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
        }

        public PutObjectResult PutObject(PutObjectRequest request)
        {
            if (string.IsNullOrEmpty(accessKeyId) || string.IsNullOrEmpty(accessKeySecret))
                throw new OssException("InvalidAccessKeyId", "The access key id or secret is empty.");
            if (string.IsNullOrEmpty(request.BucketName) || string.IsNullOrEmpty(request.Key))
                throw new OssException("InvalidArgument", "Bucket name and object key are required.");

            var root = Environment.GetEnvironmentVariable("OSS_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss");
            var path = Path.Combine(root, request.BucketName, request.Key.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            var content = request.Content;
            long total = content.CanSeek ? content.Length - content.Position : -1;
            long transferred = 0;
            var buffer = new byte[8192];
            using (var file = File.Create(path))
            {
                int n;
                while ((n = content.Read(buffer, 0, buffer.Length)) > 0)
                {
                    file.Write(buffer, 0, n);
                    transferred += n;
                    request.OnStreamTransferProgress(new StreamTransferProgressArgs(transferred, total < 0 ? transferred : total));
                }
            }
            if (request.Metadata != null && request.Metadata.Headers.Count > 0)
            {
                var lines = new StringBuilder();
                foreach (var header in request.Metadata.Headers)
                    lines.Append(header.Key).Append(": ").Append(header.Value).Append('\n');
                File.WriteAllText(path + ".headers", lines.ToString());
            }
            return new PutObjectResult();
        }
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content) : this(bucketName, key, content, null)
        {
        }

        public PutObjectRequest(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
            Metadata = metadata;
        }

        public string BucketName { get; }

        public string Key { get; }

        public Stream Content { get; }

        public ObjectMetadata Metadata { get; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal void OnStreamTransferProgress(StreamTransferProgressArgs args)
        {
            StreamTransferProgress?.Invoke(this, args);
        }
    }

    public class ObjectMetadata
    {
        internal readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public void AddHeader(string key, string value)
        {
            Headers[key] = value;
        }
    }

    public class PutObjectResult
    {
        /// <summary>The body of the reply; empty, as no callback server is called.</summary>
        public Stream ResponseStream { get; } = new MemoryStream();
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferredBytes, long totalBytes)
        {
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }

        public long TransferredBytes { get; }

        public long TotalBytes { get; }
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            RequestId = Guid.NewGuid().ToString("N");
            HostId = Environment.MachineName;
        }

        public string ErrorCode { get; }

        public string RequestId { get; }

        public string HostId { get; }
    }
}

namespace Aliyun.OSS.Util
{
    /// <summary>The x-oss-callback header: Base64 of {"callbackUrl":…,"callbackBody":…}.</summary>
    public class CallbackHeaderBuilder
    {
        private readonly string callbackUrl;
        private readonly string callbackBody;

        public CallbackHeaderBuilder(string callbackUrl, string callbackBody)
        {
            this.callbackUrl = callbackUrl;
            this.callbackBody = callbackBody;
        }

        public string Build()
        {
            return Json.Base64Object(new[] { "callbackUrl", callbackUrl, "callbackBody", callbackBody });
        }
    }

    /// <summary>The x-oss-callback-var header: Base64 of a JSON object of the variables.</summary>
    public class CallbackVariableHeaderBuilder
    {
        private readonly List<string> pairs = new List<string>();

        public CallbackVariableHeaderBuilder AddCallbackVariable(string key, string value)
        {
            pairs.Add(key);
            pairs.Add(value);
            return this;
        }

        public string Build()
        {
            return Json.Base64Object(pairs.ToArray());
        }
    }

    internal static class Json
    {
        /// <summary>Base64 (UTF-8) of a JSON object whose names and string values alternate in pairs.</summary>
        public static string Base64Object(string[] pairs)
        {
            var json = new StringBuilder("{");
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (i > 0) json.Append(',');
                json.Append(Quote(pairs[i])).Append(':').Append(Quote(pairs[i + 1]));
            }
            json.Append('}');
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json.ToString()));
        }

        private static string Quote(string s)
        {
            var quoted = new StringBuilder("\"");
            foreach (var c in s ?? "")
            {
                if (c == '"' || c == '\\') quoted.Append('\\').Append(c);
                else if (c < ' ') quoted.AppendFormat("\\u{0:x4}", (int)c);
                else quoted.Append(c);
            }
            return quoted.Append('"').ToString();
        }
    }
}
