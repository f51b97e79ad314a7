/*
 * Converts strings to gzip-compressed Base64 text and back using SharpZipLib. Strings are UTF-8
 * encoded before compression, and the result is Base64 so it fits string storage such as
 * PlayerPrefs.
 */
using UnityEngine;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace Game.Utils
{
    public class Compressor
    {
        public static string Compress(string val)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(val);
            return System.Convert.ToBase64String(Compress(bytes));
        }

        public static byte[] Compress(byte[] bytes)
        {
            MemoryStream ms = new MemoryStream();
            GZipOutputStream zip = new GZipOutputStream(ms);
            zip.Write(bytes, 0, bytes.Length);
            // Closing the gzip stream writes its trailer into ms, so ToArray must come after
            // Close.
            zip.Close();

            return ms.ToArray();
        }

        public static string CompressToString(byte[] bytes)
        {
            return System.Convert.ToBase64String(Compress(bytes));
        }

        public static string UnCompress(string val)
        {
            byte[] bytes = System.Convert.FromBase64String(val);
            return System.Text.Encoding.UTF8.GetString(Uncompress(bytes));
        }

        public static byte[] Uncompress(byte[] bytes)
        {
            MemoryStream output = new MemoryStream();
            MemoryStream input = new MemoryStream(bytes);
            GZipInputStream zip = new GZipInputStream(input);
            byte[] buffer = new byte[1024];
            int length = 0;

            // Reads in 1024-byte chunks until Read returns 0, which handles output of any size.
            while((length = zip.Read(buffer, 0, buffer.Length)) != 0)
            {
                output.Write(buffer, 0, length);
            }

            input.Dispose();
            input.Close();
            zip.Close();

            return output.ToArray();
        }

        public static byte[] UncompressToBytes(string val)
        {
            return Uncompress(System.Convert.FromBase64String(val));
        }
    }
}
