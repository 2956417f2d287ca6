/*
 * Holds the client side of a single HTTP/2 connection over a SoapClientBase host: the two HPACK
 * header tables, the settings, the flow-control windows, the current Http2Stream and a deadline.
 * SendClientPreface must run first. OpenStream then creates a stream with the next odd id and
 * sends its headers. WriteStreamData, ProcessStreamData and CloseStream forward to that stream
 * while it is still attached to a connection. Frames go out to the host through SendFrame and
 * SendBytes, and every send or received data chunk moves the deadline that CheckTimeout tests.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class Http2Connection
    {
        /// <summary>
        /// HeadersFrame.Serialize encodes against this table.
        /// </summary>
        public HeaderTable InboundHeaderTable()
        {
            HeaderTable result = this.inboundTable;
            return result;
        }

        /// <summary>
        /// HeadersFrame.DecodeHeaders and PushPromiseFrame.Parse decode against this table.
        /// </summary>
        public HeaderTable OutboundHeaderTable()
        {
            HeaderTable result = this.outboundTable;
            return result;
        }

        public int HostCapacity()
        {
            int result = this.host.Capacity();
            return result;
        }

        /// <summary>
        /// Changed by table size updates found in DecodeHeaders, and used there as the decoding
        /// table's limit.
        /// </summary>
        public int HeaderTableSize()
        {
            int result = this.headerTableSize;
            return result;
        }

        public int EnablePush()
        {
            int result = this.enablePush;
            return result;
        }

        public int ConnectionWindowSize()
        {
            int result = this.connectionWindowSize;
            return result;
        }

        public int InitialWindowSize()
        {
            int result = this.initialWindowSize;
            return result;
        }

        public int MaxFrameSize()
        {
            int result = this.maxFrameSize;
            return result;
        }

        public string DebugLabel()
        {
            string result = this.debugLabel;
            return result;
        }

        public int TimeoutSeconds()
        {
            int result = this.timeoutSeconds;
            return result;
        }

        public void SetHeaderTableSize(int value)
        {
            this.headerTableSize = value;
        }

        public void SetEnablePush(int value)
        {
            this.enablePush = value;
        }

        public void SetMaxConcurrentStreams(int value)
        {
            this.maxConcurrentStreams = value;
        }

        public void SetConnectionWindowSize(int value)
        {
            this.connectionWindowSize = value;
        }

        public void SetInitialWindowSize(int value)
        {
            this.initialWindowSize = value;
        }

        public void SetMaxFrameSize(int value)
        {
            this.maxFrameSize = value;
        }

        public void SetMaxHeaderListSize(int value)
        {
            this.maxHeaderListSize = value;
        }

        public void SetDebugLabel(string value)
        {
            this.debugLabel = value;
        }

        public void SetTimeoutSeconds(int value)
        {
            this.timeoutSeconds = value;
        }

        public bool IsPrefaceSent()
        {
            bool result = this.prefaceSent;
            return result;
        }
        private SoapClientBase host = null;
        private HeaderTable inboundTable = new HeaderTable();
        private HeaderTable outboundTable = new HeaderTable();
        /// <summary>
        /// Only one stream is tracked; OpenStream replaces it.
        /// </summary>
        private Http2Stream stream = null;
        private bool prefaceSent = false;
        /// <summary>
        /// Client stream ids are odd: 1, 3, 5 and so on.
        /// </summary>
        private int nextStreamId = 1;
        private int headerTableSize = 4096;
        private int enablePush = 0;
        private int maxConcurrentStreams = 100;
        /// <summary>
        /// Used both as the advertised initial window size and as the connection window increment
        /// in the preface; ResetState leaves it unchanged.
        /// </summary>
        private int connectionWindowSize = 2097152;
        private int initialWindowSize = 65535;
        private int maxFrameSize = 16384;
        private int maxHeaderListSize = 32768;
        public int SendWindow = 65535;
        public int ReceiveWindow = 65535;
        private string debugLabel = "";
        private int timeoutSeconds = 0;
        /// <summary>
        /// Milliseconds taken from ArrayCopier.CurrentTimeMillis; stays 0 until the first send or
        /// receive made while a timeout is set.
        /// </summary>
        private long deadline = 0L;

        internal Http2Connection(SoapClientBase host)
        {
            this.host = host;
            this.ResetState();
        }

        /// <summary>
        /// Drops the host; methods that forward to the host must not be called after this.
        /// </summary>
        public void DetachHost()
        {
            this.host = null;
        }

        /// <summary>
        /// Restores the defaults and clears both header tables, which must match the peer's tables,
        /// so a reset belongs with a new connection. connectionWindowSize, maxFrameSize,
        /// debugLabel, the timeout and the deadline are kept.
        /// </summary>
        public void ResetState()
        {
            this.stream = null;
            this.inboundTable.Clear();
            this.outboundTable.Clear();
            this.headerTableSize = 4096;
            this.enablePush = 0;
            this.maxConcurrentStreams = 100;
            this.initialWindowSize = 65535;
            this.maxHeaderListSize = 32768;
            this.prefaceSent = false;
            this.nextStreamId = 1;
            this.SendWindow = 65535;
            this.ReceiveWindow = 65535;
        }

        public void SendClientPreface()
        {
            // The fixed HTTP/2 client connection preface is written before any frame.
            this.host.WriteText("PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n");
            SettingsFrame settings = new SettingsFrame();
            settings.SetMaxConcurrentStreams(this.maxConcurrentStreams);
            // The SETTINGS frame carries only max concurrent streams and the initial window size,
            // set to connectionWindowSize (2097152 by default), so its payload is 12 bytes.
            settings.SetInitialWindowSize(this.connectionWindowSize);
            SendFrame(settings.Serialize());
            // The cast selects the base FrameType, which is 4, because SettingsFrame hides
            // FrameType with a member returning enablePush.
            LogInfo("Send HTTP/2 Frame type is SettingsFrame(" + ((Http2Frame)settings).FrameType() + ").", "HTTP2");
            WindowUpdateFrame update = new WindowUpdateFrame();
            update.SetWindowSizeIncrement(this.connectionWindowSize);
            SendFrame(update.Serialize());
            LogInfo("Send HTTP/2 Frame type is WindowUpdateFrame(" + update.FrameType() + ").", "HTTP2");
            // The WINDOW_UPDATE widens the receive window: 65535 + 2097152 = 2162687 with the
            // defaults.
            this.ReceiveWindow += this.connectionWindowSize;
            this.prefaceSent = true;
        }

        /// <summary>
        /// The stream is created and its HEADERS sent before the id advances by 2, so if
        /// SendHeaders throws, the same id is used next time.
        /// </summary>
        public void OpenStream(AssertionList headers, bool endStream)
        {
            this.stream = new Http2Stream(this);
            this.stream.SetStreamId(this.nextStreamId);
            this.stream.SendHeaders(headers, endStream);
            this.nextStreamId += 2;
        }

        public void WriteStreamData(byte[] data, int offset, int count, bool endStream)
        {
            if (this.stream != null && this.stream.Connection() != null)
            {
                this.stream.SendData(data, offset, count, endStream);
            }
        }

        /// <summary>
        /// Does nothing when the timeout is 0 or negative. Otherwise it notifies the stream once
        /// the deadline set by the last send or receive has passed.
        /// </summary>
        public void CheckTimeout()
        {
            if (this.timeoutSeconds <= 0)
            {
                return;
            }
            if (ArrayCopier.CurrentTimeMillis() > this.deadline)
            {
                this.stream.OnTimeout();
            }
        }

        public void CloseStream()
        {
            if (this.stream != null && this.stream.Connection() != null)
            {
                this.stream.Close();
            }
        }

        public void ResetConnection()
        {
            this.ResetState();
        }

        public void FlushHost()
        {
            this.host.Flush();
        }

        public void ProcessStreamData(byte[] data, int count, bool endStream)
        {
            if (this.timeoutSeconds > 0)
            {
                // Incoming data restarts the countdown; with 30 seconds, the deadline becomes now
                // + 30000 ms.
                this.deadline = ArrayCopier.CurrentTimeMillis() + this.timeoutSeconds * 1000;
            }
            if (this.stream != null && this.stream.Connection() != null)
            {
                this.stream.ReceiveData(data, count, endStream);
            }
        }

        public void SendFrame(byte[] frame)
        {
            if (this.timeoutSeconds > 0)
            {
                this.deadline = ArrayCopier.CurrentTimeMillis() + this.timeoutSeconds * 1000;
            }
            // Frames go out with mode 1, which is passed to the host unchanged; SendBytes
            // refreshes the deadline once more.
            SendBytes(frame, 0, frame.Length, 1);
        }

        public void SendBytes(byte[] data, int offset, int count, int mode)
        {
            if (this.timeoutSeconds > 0)
            {
                this.deadline = ArrayCopier.CurrentTimeMillis() + this.timeoutSeconds * 1000;
            }
            this.host.Send(data, offset, count, mode);
        }

        public void WriteEvent(int eventId, object data)
        {
            this.host.FireEvent(eventId, data);
        }

        public void LogMessage(string message, string category)
        {
            this.host.LogMessage(message, category);
        }

        public void LogInfo(string message, string category)
        {
            this.host.LogInfo(message, category);
        }
    }
}
