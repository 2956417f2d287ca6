/*
 * Opens a path as a data stream: append true gives a write-only stream that adds to the file's
 * end, and false gives a read-only stream over an existing file.
 */
namespace QueryEngine
{
    internal class StreamFactory
    {
        public static IDataStream Open(string path, bool append)
        {
            IDataStream result;
            IDataStream created;
            if (!append)
            {
                IDataStream reader = new ReadOnlyFileStream(path);
                created = reader;
            }
            else
            {
                created = new AppendFileStream(path);
            }
            result = created;
            return result;
        }
    }
}
