/*
 * Socket-style connection contract. It has paired getters and setters for host, port, timeouts,
 * buffer sizes, proxy, linger, TLS and line framing, followed by operations to connect, send,
 * receive, flush and shut down. It also carries callbacks for errors, warnings, data and
 * disconnects.
 */
namespace QuickBooksAdapter {
    interface IConnectionSettings {
        /// <summary>
        /// An untyped tag object that lets callers attach their own state to the settings.
        /// </summary>
        object GetTag();
        void SetTag(object tag);
        string GetHost();
        void SetHost(string host);
        int GetPort();
        void SetPort(int port);
        string GetUser();
        void SetUser(string user);
        int GetTimeout();
        void SetTimeout(int timeout);
        bool IsConnected();
        bool IsSecure();
        void SetSecure(bool secure);
        bool IsKeepAlive();
        void SetKeepAlive(bool keepAlive);
        long GetMaxSize();
        void SetMaxSize(long size);
        bool IsCompressed();
        void SetCompressed(bool compressed);
        bool IsBuffered();
        void SetBuffered(bool buffered);
        bool IsBlocking();
        void SetBlocking(bool blocking);
        int GetRetryCount();
        void SetRetryCount(int count);
        bool IsProxyEnabled();
        void SetProxyEnabled(bool enabled);
        int GetProxyPort();
        void SetProxyPort(int port);
        bool IsLingerEnabled();
        void SetLingerEnabled(bool enabled);
        bool IsNoDelay();
        void SetNoDelay(bool noDelay);
        int GetLingerTime();
        void SetLingerTime(int time);
        bool IsReuseAddress();
        void SetReuseAddress(bool reuse);
        bool IsIPv6();
        void SetIPv6(bool enabled);
        bool IsLogging();
        void SetLogging(bool enabled);
        int GetBufferSize();
        void SetBufferSize(int size);
        int GetSendBufferSize();
        void SetSendBufferSize(int size);
        int GetReceiveBufferSize();
        void SetReceiveBufferSize(int size);
        int GetLocalPort();
        void SetLocalPort(int port);
        /// <summary>
        /// The end-of-line marker is held as raw bytes rather than a string, so a multi-byte or
        /// non-text marker can be set.
        /// </summary>
        byte[] GetEol();
        void SetEol(byte[] eol);
        int GetMaxLineLength();
        void SetMaxLineLength(int length);
        bool IsAcceptingData();
        void SetAcceptingData(bool accept);
        bool IsSslEnabled();
        void SetSslEnabled(bool enabled);
        bool IsSslStarted();
        void SetSslStarted(bool started);
        bool IsReadyToSend();
        void SetReadyToSend(bool ready);
        bool IsKeepAliveProbe();
        void SetKeepAliveProbe(bool enabled);
        void Connect();
        /// <summary>
        /// Disconnect takes a force flag. Shutdown, below, closes the send and receive sides
        /// separately, one bool for each.
        /// </summary>
        void Disconnect(bool force);
        void Shutdown(bool send, bool receive);
        /// <summary>
        /// Three Send overloads: the whole array, an array slice, and a slice plus an integer flags
        /// value.
        /// </summary>
        void Send(byte[] data);
        void Send(byte[] data, int offset, int count);
        void Send(byte[] data, int offset, int count, int flags);
        int Receive();
        /// <summary>
        /// SendLine takes raw bytes, like Send. The line ending is not part of its signature.
        /// </summary>
        void SendLine(byte[] data);
        void Flush();
        void SetCertificate(wi certificate);
        wi GetCertificate();
        void Reset();
        /// <summary>
        /// Event methods declared on the settings object itself. Errors, warnings and disconnects
        /// each carry an AccountingException, and data arrives as bytes with a last flag.
        /// </summary>
        void OnError(AccountingException error);
        void OnWarning(AccountingException warning);
        void OnData(byte[] data, bool last);
        void OnDisconnect(AccountingException error);
        void Interrupt();
        /// <summary>
        /// Write pairs an integer code with a byte array.
        /// </summary>
        void Write(int code, byte[] data);
    }
}
