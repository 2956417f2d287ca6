/*
 * Sets buffer size, autoflush and mode, then opens, writes bytes or lines, seeks, flushes, resets,
 * sets length and closes, with optional flush.
 */
namespace AccessDataProvider {
    internal interface IStreamSink {
        void SetBufferSize(int size);
        void SetAutoFlush(bool autoFlush);
        void SetMode(StreamMode mode);
        void Open();
        void Close(bool flush);

        void Write(byte[] buffer, int offset, int count);
        /// <summary>
        /// Seek takes an int position, while SetLength takes a long.
        /// </summary>
        void Seek(int position);
        void Flush();
        void Reset();
        void WriteLine(string text);
        void SetLength(long length);
    }
}
