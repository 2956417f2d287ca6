/*
 * Sits between a client, a control channel adapter and a data channel adapter. SendWithEnding
 * frames outgoing messages and RouteData writes them. ProcessIncoming splits incoming bytes from
 * either channel into messages and passes them to client.Receive. Both adapters call back into
 * this class, which forwards their events to an optional log sink. SetActive switches the control
 * channel on or off and clears the per-sender reassembly buffers, and SetEnabled can change the
 * channels' setting only while the coordinator is inactive.
 */
namespace Archiving
{
    using System;
    using System.Collections;

    internal sealed class ChannelCoordinator
    {
        private SyslogClient client = null;
        private ControlChannelAdapter controlChannel = null;
        private DataChannelAdapter dataChannel = null;
        private bool active = false;
        /// <summary>
        /// Maps a key built from a sender's string and number to a ByteBuffer2 of bytes not yet
        /// split into whole messages; SetActive replaces the whole table.
        /// </summary>
        private Hashtable buffers = new Hashtable();
        /// <summary>
        /// Null unless the constructor's first argument implements ILogSink2; while it is null
        /// every Log method below does nothing.
        /// </summary>
        private ILogSink2 logSink = null;
        private ByteBuffer2 sendBuffer = new ByteBuffer2();

        public ChannelCoordinator(object a, object d, SyslogClient g)
        {
            this.client = g;
            if (a is ILogSink2)
            {
                this.logSink = (ILogSink2) a;
            }
            // Each adapter receives this coordinator, so its overridden callbacks route back here.
            this.dataChannel = new DataChannelAdapter(this, d, this);
            this.controlChannel = new ControlChannelAdapter(this, d, this);
            this.controlChannel.ddB("ShareLocalPort=true");
            this.controlChannel.ddB("UseBackgroundThread=true");
            this.dataChannel.ddB("ShareLocalPort=true");
        }

        public void ApplyOption(bool a)
        {
            this.dataChannel.ddk(a);
            this.controlChannel.ddk(a);
        }

        public bool IsOpen()
        {
            return this.dataChannel.pI();
        }

        public void SetEnabled(bool a)
        {
            // Nothing happens when the requested value already matches IsOpen, so passing the
            // current value never throws, even while active.
            if (this.IsOpen() != a)
            {
                if (this.IsActive())
                {
                    throw new ProtocolException(0x68, "Control is already Active.");
                }
                // The data and control channels are updated together so they keep the same
                // setting.
                this.dataChannel.sa(a);
                this.controlChannel.sa(a);
            }
        }

        public KeyMaterial GetControlSettings()
        {
            return this.controlChannel.UJ();
        }

        public void ApplySettings(KeyMaterial a)
        {
            this.dataChannel.sQ(a);
            this.controlChannel.sQ(a);
        }

        public KeyMaterial GetControlLimits()
        {
            return this.controlChannel.UM();
        }

        public bool IsControlReady()
        {
            return this.controlChannel.pC();
        }

        public void SetControlFlag(bool a)
        {
            this.controlChannel.dda(a);
        }

        public KeyMaterial GetDataSettings()
        {
            return this.dataChannel.pu();
        }

        public void SetDataSettings(KeyMaterial a)
        {
            this.dataChannel.ddY(a);
        }

        public bool IsActive()
        {
            return this.active;
        }

        public void SetActive(bool a)
        {
            // Only activating twice throws; deactivating an inactive coordinator goes ahead and
            // disconnects the data channel again.
            if (this.IsActive() && a)
            {
                throw new ProtocolException(0x68, "Control is already Active.");
            }
            if (a)
            {
                this.controlChannel.ddv(this.client.fL());
                this.controlChannel.ddz(this.client.ft());
                this.controlChannel.dhm(true);
                // When the client's ft() is zero, the client is given the value read back from the
                // control channel after it has been enabled.
                if (this.client.ft() == 0)
                {
                    this.client.dhS(this.controlChannel.pa());
                }
                if (ByteConverter.wM(this.client.fL()))
                {
                    this.client.dhk(this.controlChannel.pY());
                }
            }
            else
            {
                this.controlChannel.dhm(false);
                // Turning control off also disconnects the data channel through SetDataConnected.
                this.SetDataConnected(false);
            }
            this.active = a;
            // Reassembly buffers are discarded on every state change, so partial messages received
            // earlier are dropped.
            this.buffers = new Hashtable();
        }

        public void SendWithEnding(byte[] a, int d)
        {
            // An empty payload sends nothing at all.
            if (a.Length != 0)
            {
                // Modes 1 to 3 append a fixed ending from ByteConstants, and mode 4 appends a
                // single zero byte.
                if ((d > 0) && (d <= 4))
                {
                    this.sendBuffer.t();
                    this.sendBuffer.e(a);
                    if (d == 1)
                    {
                        this.sendBuffer.e(ByteConstants.eec);
                    }
                    else if (d == 2)
                    {
                        this.sendBuffer.e(ByteConstants.eed);
                    }
                    else if (d == 3)
                    {
                        this.sendBuffer.e(ByteConstants.C);
                    }
                    else if (d == 4)
                    {
                        ByteBuffer2 f = this.sendBuffer;
                        byte[] buffer = new byte[1];
                        f.e(buffer);
                    }
                }
                else
                {
                    // Any other mode uses a decimal length prefix and a space. For example, a
                    // 5-byte payload in mode 0 goes out as "5 " followed by the 5 bytes. The
                    // length counts the bytes of a, not characters.
                    this.sendBuffer.t();
                    this.sendBuffer.e(ByteConverter.sP(a.Length + " "));
                    this.sendBuffer.e(a);
                }
                this.RouteData(this.sendBuffer.e(), this.sendBuffer.w());
            }
        }

        public void RouteData(byte[] a, int d)
        {
            // Null or zero-length data is ignored.
            if ((a != null) && (d != 0))
            {
                string fi = this.client.fi();
                int fw = this.client.fw();
                Hashtable ht = this.controlChannel.Sj();
                IEnumerator enumerator = DictionaryHelper.H(ht);
                // A control-channel connection whose values match both the client's fi() string
                // and its fw() number takes the data, and the method returns without touching the
                // data channel.
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    DataChannelBase ca = (DataChannelBase) DictionaryHelper.s(ht, current);
                    if ((ca != null) && (ca.Un() == fw))
                    {
                        if (ca.pF().Equals(fi))
                        {
                            ca.kd(a, 0, d);
                            return;
                        }
                    }
                }
                // When po() is true and the data channel differs in either value, it is
                // disconnected, retargeted and reconnected; when both already match it is reused
                // as it is.
                if (this.dataChannel.po())
                {
                    if (!(this.dataChannel.pF().Equals(fi) && (this.dataChannel.Un() == fw)))
                    {
                        this.SetDataConnected(false);
                        this.dataChannel.dWm(fi);
                        this.dataChannel.wt(fw);
                        this.SetDataConnected(true);
                    }
                }
                else
                {
                    // Otherwise the data channel first takes the same client values the control
                    // channel gets in SetActive, then is given fi() and fw() and connected.
                    this.dataChannel.ddv(this.client.fL());
                    this.dataChannel.ddz(this.client.ft());
                    this.dataChannel.dWm(fi);
                    this.dataChannel.wt(fw);
                    this.SetDataConnected(true);
                }
                this.dataChannel.kd(a, 0, d);
            }
        }

        public string ResolveEndpoint(SettingsReader a)
        {
            // There are three paths. With UseIPv6 and dlz() true, only the data channel is given
            // the reader. With UseIPv6 and dlz() false, the control channel gets it first. Without
            // UseIPv6, only the data channel gets it. In each case the data channel's result is
            // returned.
            if (a.dCh("UseIPv6"))
            {
                if (a.dlz())
                {
                    return this.dataChannel.ddB(a);
                }
                this.controlChannel.ddB(a);
            }
            return this.dataChannel.ddB(a);
        }

        public void SetBufferSize(int a)
        {
            this.dataChannel.ddC(a);
        }

        private void SetDataConnected(bool a)
        {
            // The value 60 is applied only around the dWd call; afterwards the client's pd() value
            // is set back on the data channel.
            this.dataChannel.ddE(60);
            this.dataChannel.dWd(a);
            this.dataChannel.ddE(this.client.pd());
        }

        private void ProcessIncoming(byte[] a, string d, int g)
        {
            // Bytes are buffered per sender, so partial messages from different senders never mix.
            string key = d + ":" + g;
            ByteBuffer2 u = null;
            if (!this.buffers.ContainsKey(key))
            {
                u = new ByteBuffer2();
                DictionaryHelper.D(this.buffers, key, u);
            }
            else
            {
                u = (ByteBuffer2) DictionaryHelper.s(this.buffers, key);
            }
            u.e(a);
            byte[] buffer = u.e();
            int num = u.w();
            int index = 0;
            while (index < num)
            {
                int seg = index;
                // A leading digit 1 to 9 selects length-prefixed framing; any other byte,
                // including '0', selects delimiter framing.
                if ((buffer[index] >= 0x31) && (buffer[index] <= 0x39))
                {
                    int num2 = 0;
                    while (seg < num)
                    {
                        if ((buffer[seg] >= 0x30) && (buffer[seg] <= 0x39))
                        {
                            // Example: for "5 hello", the digits give num2 = 5, the space moves
                            // seg to 2, bytes 2 to 6 are delivered and index becomes 7.
                            num2 = (num2 * 10) + (buffer[seg] - 0x30);
                            seg++;
                        }
                        else if (buffer[seg] == 0x20)
                        {
                            seg++;
                            break;
                        }
                        else
                        {
                            // Any byte other than a digit or a space inside the prefix causes the
                            // whole buffer to be logged as invalid; u.K() is then called and
                            // parsing stops for this call.
                            this.LogMessage(-1, "Received invalid log message '" + ByteConverter.Ng(buffer, 0, num) + "', ignore it.");
                            u.K();
                            return;
                        }
                    }
                    // If the prefix runs to the end, or fewer than num2 bytes follow it, the loop
                    // stops and the bytes stay buffered until more data arrives.
                    if ((seg >= num) || ((num - seg) < num2))
                    {
                        break;
                    }
                    this.client.Receive(ByteConverter.BQ(buffer, seg, num2), d, g);
                    index = seg + num2;
                }
                else
                {
                    // Delimiter framing ends a message at LF, CR or a zero byte.
                    while ((seg < num) && (buffer[seg] != 10) && (buffer[seg] != 13) && (buffer[seg] != 0))
                    {
                        seg++;
                    }
                    // An empty message, for example a lone delimiter at index, is skipped.
                    if (seg >= num)
                    {
                        break;
                    }
                    if (seg == index)
                    {
                        index++;
                        continue;
                    }
                    this.client.Receive(ByteConverter.BQ(buffer, index, seg - index), d, g);
                    // CR followed by LF counts as one delimiter, so no empty message is produced
                    // between them.
                    if (((buffer[seg] == 13) && (seg + 1 < num)) && (buffer[seg + 1] == 10))
                    {
                        seg++;
                    }
                    index = seg + 1;
                }
            }
            // index counts the bytes delivered or skipped in this call, and u.e(0, index) runs
            // only when that count is positive.
            if (index > 0)
            {
                u.e(0, index);
            }
        }

        public void LogControlMessage(string a, int d, string g)
        {
            // An event whose connection a cannot be resolved through the control channel is
            // dropped without logging.
            DataChannelBase ca = this.controlChannel.D(a);
            if (ca != null)
            {
                this.LogInfo(ca.UI(), ca.Un(), d, g);
            }
        }

        /// <summary>
        /// Status, close and request-complete events are accepted here and ignored.
        /// </summary>
        public void OnControlStatus(string a, int d, bool[] g)
        {
        }

        public void OnControlData(string a, byte[] d, bool g)
        {
            DataChannelBase ca = this.controlChannel.D(a);
            // Incoming control data is buffered under the sending connection's pF() and Un()
            // values, the same key parts used for data-channel input.
            this.ProcessIncoming(d, ca.pF(), ca.Un());
        }

        public void LogControlError(string a, int d, string g)
        {
            DataChannelBase ca = this.controlChannel.D(a);
            if (ca != null)
            {
                this.LogWarning(ca.UI(), ca.Un(), d, g);
            }
        }

        public void LogConnectionEvent(string a, int d, string g)
        {
            this.LogMessage(d, ("Connection[" + a + "]: ") + g);
        }

        public void OnControlClosed(string a)
        {
        }

        public void LogDataInfo(int a, string d)
        {
            this.LogInfo(this.dataChannel.UI(), this.dataChannel.Un(), a, d);
        }

        public void LogDataWarning(string a, int d, string g)
        {
            // Passes its arguments straight through without a channel lookup, unlike the other
            // data-channel log methods.
            this.LogNotice(a, d, g);
        }

        public void OnDataReceived(byte[] a, bool d)
        {
            // Data-channel input is keyed by the data channel's current pF() and Un() values, so
            // retargeting in RouteData starts a new buffer key.
            this.ProcessIncoming(a, this.dataChannel.pF(), this.dataChannel.Un());
        }

        public void LogDataError(int a, string d)
        {
            this.LogWarning(this.dataChannel.UI(), this.dataChannel.Un(), a, d);
        }

        public void LogRaw(int a, string d)
        {
            this.LogMessage(a, d);
        }

        public void OnDataClosed()
        {
        }

        public void LogDataLine(string a)
        {
            this.LogStatus(this.dataChannel.UI(), this.dataChannel.Un(), a);
        }

        public void OnRequestComplete(object a, string d, string g, int[] h, string[] m, string[] o, string[] p)
        {
        }

        public void SendDataEvent(byte[] a, string d, string g, string h, bool[] m)
        {
            this.LogFrame(this.dataChannel.pF(), this.dataChannel.Un(), a, d, g, h, m);
        }

        public void OnControlRecord(object a, byte[] d, string g, string h, string m, bool[] o)
        {
            DataChannelBase ca = this.controlChannel.D(a);
            if (ca != null)
            {
                this.LogRecord(ca.UI(), ca.Un(), d, g, h, m, o);
            }
        }

        public void OnControlMessageObject(object a, string d)
        {
            DataChannelBase ca = this.controlChannel.D(a);
            if (ca != null)
            {
                this.LogStatus(ca.UI(), ca.Un(), d);
            }
        }

        public void LogInfo(string a, int d, int g, string h)
        {
            // Each Log method forwards to the sink only when one was supplied to the constructor.
            if (this.logSink != null)
            {
                this.logSink.hW(a, d, g, h);
            }
        }

        public void LogWarning(string a, int d, int g, string h)
        {
            if (this.logSink != null)
            {
                this.logSink.hi(a, d, g, h);
            }
        }

        public void LogNotice(string a, int d, string g)
        {
            if (this.logSink != null)
            {
                this.logSink.Tl(a, d, g);
            }
        }

        public void LogRecord(string a, int d, byte[] g, string h, string m, string o, bool[] p)
        {
            if (this.logSink != null)
            {
                this.logSink.C(a, d, g, h, m, o, p);
            }
        }

        public void LogFrame(string a, int d, byte[] g, string h, string m, string o, bool[] p)
        {
            if (this.logSink != null)
            {
                this.logSink.u(a, d, g, h, m, o, p);
            }
        }

        public void LogStatus(string a, int d, string g)
        {
            if (this.logSink != null)
            {
                this.logSink.TS(a, d, g);
            }
        }

        public void LogMessage(int a, string d)
        {
            if (this.logSink != null)
            {
                this.logSink.EW(a, d);
            }
        }
    }
}
