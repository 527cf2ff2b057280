/*
 * Converts text to gzip-compressed bytes and back. Compression encodes the string as UTF-8 and
 * writes it through a gzip stream; decompression reads the stream back as UTF-8.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// ジオ情報のBlob：UTF-8の文字列をgzipで圧縮・展開する
    /// </summary>
    public static class DataOperationUtility
    {
        public static byte[] CompressFromString(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                // ToArray runs after the gzip stream is disposed, so its last block and footer are
                // already in output; taken inside the inner using, the bytes would be incomplete.
                return output.ToArray();
            }
        }

        public static string DecompressToString(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
