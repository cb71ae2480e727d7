using System;
using System.IO;
using System.Security.Cryptography;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Hashes downloaded files.
    /// </summary>
    public static class HashUtility
    {
        /// <summary>
        /// The file's SHA-256 as lower-case hex; null when there is no file.
        /// </summary>
        public static string GetHashFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            using (FileStream stream = File.OpenRead(path))
            {
                return Convert.ToHexStringLower(SHA256.HashData(stream));
            }
        }
    }
}
