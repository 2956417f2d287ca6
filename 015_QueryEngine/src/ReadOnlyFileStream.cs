/*
 * Exposes an existing file as a read-only data stream, opened for reading while other readers may
 * share it. A position field mirrors the stream's offset. Reads add the byte count, Seek stores
 * the offset the stream reports, and Advance, Rewind, SeekTo and Reset move the field first and
 * then set the stream position from it. Remaining and SeekTo depend on that field staying in step
 * with the stream, so any new member that moves the stream must update it too. Writes and Flush do
 * nothing.
 */
using System.IO;
namespace QueryEngine
{
    internal class ReadOnlyFileStream : IDataStream, ICloseable
    {

        protected internal Stream stream;

        protected internal int bufferSize;

        protected internal long position = 0L;

        public ReadOnlyFileStream(string path)
        {
            FileAccess access = FileAccess.Read;
            FileShare share = FileShare.Read;
            FileMode mode = FileMode.Open;
            // FileMode.Open throws when the file does not exist, and FileShare.Read lets others
            // read the file but not write it while it is open.
            Stream fileStream = File.Open(path, mode, access, share);
            Initialize(fileStream, int.MaxValue);
        }

        private void Initialize(Stream source, int size)
        {
            stream = source;
            bufferSize = size;
        }

        public bool CanSeek()
        {
            bool result = stream.CanSeek;
            return result;
        }

        public bool CanRead()
        {
            bool result = true;
            return result;
        }

        public bool CanWrite()
        {
            bool result = false;
            return result;

        }

        public bool IsOpen()
        {
            bool result = true;
            return result;
        }

        public bool SupportsPosition()
        {
            bool result = true;
            return result;
        }

        public void Seek(long offset, SeekPosition origin)
        {
            // Each origin maps to the matching SeekOrigin, and the absolute offset that is
            // returned becomes the tracked position; a stream that cannot seek throws IOException.
            bool unsupported = !CanSeek();
            if (!unsupported)
            {
                SeekPosition target = origin;
                switch (target)
                {
                    case SeekPosition.Current:
                        {
                            position = stream.Seek(offset, SeekOrigin.Current);
                            break;
                        }

                    case SeekPosition.Begin:
                        {
                            position = stream.Seek(offset, SeekOrigin.Begin);
                            break;
                        }

                    case SeekPosition.End:
                        {
                            position = stream.Seek(offset, SeekOrigin.End);
                            break;
                        }
                }
            }
            else
            {
                throw new IOException("Seek/reset is not supported.");
            }
        }

        public int ReadBuffer(byte[] buffer)
        {
            int read = stream.Read(buffer, 0, buffer.Length);
            // At end of file Stream.Read returns 0, so the position does not move.
            position += read == -1 ? 0 : read;
            int result = read;
            return result;
        }

        public int ReadBlock(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            position += read == -1 ? 0 : read;
            int result = read;
            return result;
        }

        public void WriteAll(byte[] buffer)
        {

        }

        public void WriteBlock(byte[] buffer, int offset, int count)
        {

        }

        public void Advance(long count)
        {
            position += count;
            stream.Position = position;
        }

        public void Rewind(long count)
        {
            position -= count;
            stream.Position = position;
        }

        public void SeekTo(int target)
        {
            // Chooses the direction from the tracked position. With position 100, target 40
            // rewinds by 60 and target 250 advances by 150, and both leave position equal to the
            // target.
            bool backwards = target <= position;
            if (!backwards)
            {
                this.Advance(target - position);
            }
            else
            {
                Rewind(position - target);
            }
        }

        public void Reset()
        {
            this.SeekTo(0);
        }

        public void Close()
        {
            stream.Close();
        }

        public void Flush()
        {

        }

        public long Remaining()
        {
            // Subtracts the tracked position from the file length, so length 500 at position 120
            // leaves 380.
            long result = stream.Length - position;
            return result;
        }
    }
}
