/*
 * Describes a connection object through paired getters and setters for host, ports, timeouts,
 * buffer sizes, socket options, proxy, TLS, compression and line handling. It also connects,
 * sends, shuts down each direction and flushes, holds one replaceable handler, and takes callbacks
 * for received data, failures, closing and readiness.
 */
namespace BigQueryConnector
{
    internal interface IValueAccessor
    {
        object GetTag();
        void SetTag(object value);
        string GetName();
        void SetName(string value);
        int GetPort();
        void SetPort(int value);
        string GetHost();
        void SetHost(string value);
        int GetTimeout();
        void SetTimeout(int value);
        bool IsConnected();
        bool GetKeepAlive();
        void SetKeepAlive(bool value);
        bool GetLinger();
        void SetLinger(bool value);
        long GetBytesSent();
        void SetBytesSent(long value);
        bool GetReuseAddress();
        void SetReuseAddress(bool value);
        bool GetNoDelay();
        void SetNoDelay(bool value);
        bool GetAcceptData();
        void SetAcceptData(bool value);
        int GetReceiveBufferSize();
        void SetReceiveBufferSize(int value);
        bool GetUseIPv6();
        void SetUseIPv6(bool value);
        int GetSendBufferSize();
        void SetSendBufferSize(int value);
        bool GetSingleLineMode();
        void SetSingleLineMode(bool value);
        bool GetBlocking();
        void SetBlocking(bool value);
        int GetMaxLineLength();
        void SetMaxLineLength(int value);
        bool GetReadOnly();
        void SetReadOnly(bool value);
        bool GetWriteOnly();
        void SetWriteOnly(bool value);
        bool GetUseProxy();
        void SetUseProxy(bool value);
        int GetProxyPort();
        void SetProxyPort(int value);
        int GetRetryCount();
        void SetRetryCount(int value);
        int GetLocalPort();
        void SetLocalPort(int value);
        int GetLingerTime();
        void SetLingerTime(int value);
        /// <summary>
        /// The end-of-line marker is bytes rather than text, so no character encoding applies to
        /// it.
        /// </summary>
        byte[] GetEndOfLine();
        void SetEndOfLine(byte[] value);
        int GetBufferLimit();
        void SetBufferLimit(int value);
        bool GetAutoFlush();
        void SetAutoFlush(bool value);
        bool GetPaused();
        void SetPaused(bool value);
        bool GetUseTls();
        void SetUseTls(bool value);
        bool GetValidateCertificate();
        void SetValidateCertificate(bool value);
        bool GetCompress();
        void SetCompress(bool value);
        void Connect();
        void Disconnect(bool force);
        void Shutdown(bool send, bool receive);
        /// <summary>
        /// The three Send overloads take a whole array, a slice, or a slice with extra flags.
        /// </summary>
        void Send(byte[] data);
        void Send(byte[] data, int offset, int count);
        void Send(byte[] data, int offset, int count, int flags);
        int GetAvailable();
        void SetCertificate(byte[] certificate);
        void Flush();
        /// <summary>
        /// SetHandler, GetHandler and ClearHandler manage a single handler object of type lDn.
        /// </summary>
        void SetHandler(lDn handler);
        lDn GetHandler();
        void ClearHandler();
        /// <summary>
        /// Errors, warnings and failures are all passed as ArchiveException values.
        /// </summary>
        void RaiseError(ArchiveException error);
        void RaiseWarning(ArchiveException warning);
        /// <summary>
        /// isLast marks the final piece of received data.
        /// </summary>
        void OnDataReceived(byte[] data, bool isLast);
        void OnFailure(ArchiveException error);
        void OnClosed();
        void OnReady(int code, byte[] data);
    }
}
