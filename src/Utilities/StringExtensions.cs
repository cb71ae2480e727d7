using System;
using System.IO;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Conversions and checks on setting and path strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True for "true" in any case; false for anything else, null included.
        /// </summary>
        public static bool GetBoolValueFromString(this string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the path has no invalid characters and a full path can be made of it.
        /// </summary>
        public static bool IsValidFilePath(this string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            try
            {
                Path.GetFullPath(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
