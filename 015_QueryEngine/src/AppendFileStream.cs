/*
 * Wraps a file opened in append mode as a write-only data stream. Writes go straight to the
 * underlying FileStream at the file's end, while the read, seek and position members return fixed
 * values or do nothing. The constructor opens the file and Close releases it, so Close should
 * follow the last write.
 */
namespace QueryEngine
{
    using System.IO;
    using System.Security.Cryptography;
    internal class AppendFileStream : IDataStream, ICloseable
    {

        private Stream stream;

        public AppendFileStream(string path)
        {
            // FileMode.Append creates the file when it does not exist and places every write after
            // any existing content; opening throws if the path is invalid or the file cannot be
            // opened.
            stream = new FileStream(path, FileMode.Append);
        }

        public bool CanSeek()
        {
            bool result = false;
            return result;
        }

        public bool CanRead()
        {
            bool result = false;
            return result;
        }

        public bool CanWrite()
        {
            bool result = true;
            return result;
        }

        public bool IsOpen()
        {
            bool result = false;
            return result;
        }

        public bool SupportsPosition()
        {
            bool result = false;
            return result;
        }

        public void Seek(long offset, SeekPosition origin)
        {

        }

        public int ReadBuffer(byte[] buffer)
        {
            int result = -1;
            return result;
        }

        public int ReadBlock(byte[] buffer, int offset, int count)
        {
            int result = -1;
            return result;
        }

        public void WriteAll(byte[] buffer)
        {
            // Passes the whole array through WriteBlock, so a null buffer fails on the Length
            // access before anything is written.
            WriteBlock(buffer, 0, buffer.Length);
        }

        public void WriteBlock(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public void Advance(long count)
        {

        }

        public void Rewind(long count)
        {

        }

        public void SeekTo(int target)
        {

        }

        public void Reset()
        {

        }

        public void Close()
        {
            stream.Close();
        }

        public void Flush()
        {
            stream.Flush();
        }

        public long Remaining()
        {
            long result = -1L;
            return result;
        }
    }
}
