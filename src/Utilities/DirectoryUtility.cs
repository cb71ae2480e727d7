using System.IO;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Folder operations used by the update flow.
    /// </summary>
    public static class DirectoryUtility
    {
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes the files directly in the folder; its subfolders stay.
        /// </summary>
        public static void DeleteFilesInDirectory(string path)
        {
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes the folder with its content.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// True when the folder is a reparse point (a junction, or a symbolic link).
        /// </summary>
        public static bool IsJunctionDirectry(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            return directory.Exists && directory.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }
    }
}
