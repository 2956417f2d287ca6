/*
 * Entry type with a directory field that starts at -1; Clone returns a shallow member-wise copy of
 * the entry.
 */
namespace DataProvider
{
    internal sealed class FileEntry4:TarHeader
    {
        private int isDirectory = -1;
        public int GetIsDirectory()
        {
            int value = isDirectory;
            return value;
        }
        public override object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
        public FileEntry4()
        {
        }
    }
}
