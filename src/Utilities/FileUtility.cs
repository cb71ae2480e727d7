using System.IO;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// File operations used by the update flow.
    /// </summary>
    public static class FileUtility
    {
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
