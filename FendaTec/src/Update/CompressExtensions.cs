using System.IO;
using System.IO.Compression;

namespace FendaTec.Update
{
    static class CompressExtensions
    {
        /// <summary>
        /// GZip解压
        /// </summary>
        public static byte[] Decompress(this byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
