/*
 * Callback side of a record session: it reads and writes chunks tagged with a content type and
 * flags, writes raw bytes, and hears of TLS errors, handshake completion, connection state and
 * shutdown.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IChunkWriter {
        int ReadChunk(byte[] buff, int offset, int count);
        void WriteChunk(byte[] buff, int offset, int count, int contentType, int flags);
        void WriteRaw(byte[] buff);
        void OnError(TlsException error);
        void OnHandshakeComplete();
        void SetConnected(bool connected);
        void Shutdown();
    }
}
