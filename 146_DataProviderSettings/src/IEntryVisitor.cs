/*
 * Declares three contracts: a visitor that captures diagnosis from an entry tree and hears of sent
 * row batches, a seekable stream resource, and a visitor of value tree arrays.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IEntryVisitor {
        void CaptureDiagnosis(IEntryTree tree);
        void OnBatchSent(RowList<IValueTree> rows);
    }

    /// <summary>
    /// Stream with capability checks, whole-buffer and block reads and writes, forward and backward
    /// skips, rewind, flush, close and remaining length.
    /// </summary>
    internal interface IDeflateStream : IResource {
        bool CanSeek();
        bool CanRead();
        bool CanWrite();
        bool CanTimeout();
        bool CanLock();
        void Seek(long offset, SeekMode mode);
        int ReadBuffer(byte[] buffer);
        int ReadBlock(byte[] buffer, int offset, int count);
        void WriteBuffer(byte[] data);
        void WriteBlock(byte[] buffer, int offset, int count);
        void SkipForward(long count);
        void SkipBackward(long offset);
        /// <summary>
        /// SetPosition takes an int while the skips and Seek take a long, so absolute positioning
        /// through this call is limited to the int range.
        /// </summary>
        void SetPosition(int position);
        void Rewind();
        void Close();
        void Flush();
        long GetRemainingLength();
    }

    internal interface IEntryArrayVisitor {
        void Visit(IValueTree[] entries);
    }
}
