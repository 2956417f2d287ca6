using System.IO;

namespace App.Records
{
    internal static class PathSeparator
    {
        public static string n()
        {
            return Path.DirectorySeparatorChar.ToString();
        }

        public static FileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }
    }
}
