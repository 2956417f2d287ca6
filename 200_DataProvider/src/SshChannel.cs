/*
 * Holds the state of one channel on an SshTransportBase: local and remote channel numbers, remote
 * window and capacity counters that callers reduce and add to, a received-byte buffer guarded by a
 * monitor on itself, and a pending buffer. SendBuffered and SendDelimited split the pending buffer
 * into length-prefixed packets and hand each one to the session's OnChannelDataReceived. Outgoing
 * data reaches the session through SendRange or EnqueueRange, and SendEof and SendClose write
 * messages carrying the remote channel number. The session reference is shared state: SendEof
 * clears it, and after that the send methods that check it do nothing until SetSession supplies a
 * new one.
 */
namespace DataProvider
{
    internal class SshChannel : BaseComponent
    {
        /// <summary>
        /// Returns position_, the value stored by SetPosition.
        /// </summary>
        public long GetText()
        {
            return this.position_;
        }
        public void SetPosition(long value)
        {
            this.position_ = value;
        }
        /// <summary>
        /// Returns packet_size_, the value stored by SetPacketSize.
        /// </summary>
        public int GetPath()
        {
            return packet_size_;
        }
        public void SetPacketSize(int value)
        {
            packet_size_ = value;
        }
        public int GetWindow()
        {
            return this.window_;
        }
        public void SetWindow(int value)
        {
            this.window_ = value;
        }
        public string GetCommand()
        {
            return delimiter_;
        }
        /// <summary>
        /// True when the last packet SendDelimited emitted ended at the delimiter, false when the
        /// window_ test released it.
        /// </summary>
        public bool HasDelimiter()
        {
            return match_;
        }
        public void SetCommand(string value)
        {
            delimiter_ = value;
        }
        /// <summary>
        /// Cuts pending_ into packets of block_size_ bytes while enough bytes are queued; a tail
        /// shorter than block_size_ stays for the next call. For example, with block_size_ 4 and 10
        /// bytes queued, two 4-byte packets go out and 2 bytes remain. When block_size_ is 0 the
        /// loop test reduces to pending_ being non-empty, so everything queued leaves as one
        /// packet. sending_ is true only while the loop runs, and finally resets it even if the
        /// session callback throws.
        /// </summary>
        public void SendBuffered(byte[] data)
        {
            sending_ = true;
            try
            {
                PacketBuffer packet;
                if (data != null && data.Length > 0)
                {
                    pending_.Append(data);
                }
                packet = new PacketBuffer();
                while (pending_.Length() >= block_size_ && pending_.Length() > 0)
                {
                    if (block_size_ > 0)
                    {
                        data = pending_.Slice(0, block_size_);
                        pending_ = pending_.RemoveRange(0, block_size_);
                    }
                    else
                    {
                        data = pending_.ToArray();
                        pending_.ResetCapacity();
                    }
                    // One PacketBuffer is reused for every chunk, so it is reset before writing
                    // and rewound after. The session must finish with it before the next iteration
                    // overwrites it.
                    packet.Reset();
                    packet.WriteBytesPrefixed(data);
                    packet.Rewind();
                    if (input_session_ != null)
                    {
                        input_session_.OnChannelDataReceived(this, packet);
                    }
                }
            }
            finally
            {
                sending_ = false;
            }
        }
        /// <summary>
        /// Emits a packet each time either loop test holds: window_ is positive and at least
        /// window_ bytes are queued, or the delimiter occurs in pending_. Because ||
        /// short-circuits, the window test wins when true; index then stays -1 and the whole queue
        /// leaves as one packet, even if a delimiter is present. In the delimiter case the bytes
        /// before it are emitted and the delimiter is dropped. For example, a two-character
        /// delimiter found at index 2 among six queued bytes emits bytes 0 and 1, removes four
        /// bytes and keeps two.
        /// </summary>
        public void SendDelimited(byte[] data)
        {
            int index;
            PacketBuffer packet;
            if (data != null && data.Length > 0)
            {
                pending_.Append(data);
            }
            index = -1;
            packet = new PacketBuffer();
            while ((window_ > 0 && pending_.Length() >= window_ && pending_.Length() > 0)
                || (delimiter_.Length > 0 && (index = pending_.IndexOfBytes(StringHelper.wr(delimiter_))) >= 0))
            {
                if (index >= 0)
                {
                    data = pending_.Slice(0, index);
                    pending_ = pending_.RemoveRange(0, index + delimiter_.Length);
                }
                else
                {
                    data = pending_.ToArray();
                    pending_.ResetCapacity();
                }
                // match_ records which test produced this packet. index is reset so that a later
                // window-triggered pass is not taken for a delimiter match.
                match_ = index >= 0;
                index = -1;
                packet.Reset();
                packet.WriteBytesPrefixed(data);
                packet.Rewind();
                if (input_session_ != null)
                {
                    input_session_.OnChannelDataReceived(this, packet);
                }
            }
        }
        /// <summary>
        /// Returns block_size_, the chunk length SendBuffered uses.
        /// </summary>
        public int GetPendingBytes()
        {
            return block_size_;
        }
        private SshTransportBase input_session_ = null;
        private string chid_ = null;
        private string ctype_ = "";
        private int lcl_channel_ = 0;
        private int remote_window_ = 0;
        private int max_packet_ = 0;
        private int rmt_channel_ = 0;
        private long remote_capacity_ = 0L;
        private int initial_window_ = 0;
        private bool closing_ = false;
        private bool eof_sent_ = false;
        private ByteBuffer received_ = new ByteBuffer();
        private bool accepting_ = true;
        private int block_size_ = 0;
        private ByteBuffer pending_ = new ByteBuffer();
        private bool sending_ = false;
        private int packet_size_ = 0;
        private long position_ = 0L;
        private int extended_type_ = 0;
        private int exit_code_ = 0;
        private bool match_ = false;
        private int window_ = 0;
        private string delimiter_ = "";
        public bool Suspended = false;
        internal SshChannel(SshTransportBase session, string channelType, string channelData)
        {
            input_session_ = session;
            chid_ = channelType;
            ctype_ = channelData;
        }
        public void SetChannelInfo(int localChannel, int remoteWindow, int maxPacket)
        {
            lcl_channel_ = localChannel;
            max_packet_ = maxPacket;
            remote_window_ = remoteWindow;
        }
        public void SetRemoteInfo(int remoteChannel, long remoteCapacity, int initialWindow)
        {
            rmt_channel_ = remoteChannel;
            this.initial_window_ = initialWindow;
            remote_capacity_ = remoteCapacity;
        }
        /// <summary>
        /// Every access to received_ locks on received_ itself, so these readers and the writers
        /// AppendReceived and DiscardReceived do not interleave.
        /// </summary>
        public bool HasBufferedData()
        {
            bool locked = false;
            bool result;
            ByteBuffer lockObject = default;
            try
            {
                System.Threading.Monitor.Enter(lockObject = received_, ref locked);
                result = received_.Length() > 0;
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            return result;
        }
        public int GetBufferedCount()
        {
            bool locked = false;
            int count;
            ByteBuffer lockObject = default;
            try
            {
                System.Threading.Monitor.Enter(lockObject = received_, ref locked);
                count = received_.Length();
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            return count;
        }
        /// <summary>
        /// Returns whatever RawBuffer yields under the lock; the lock is released before the caller
        /// uses the array.
        /// </summary>
        public byte[] GetBufferedBytes()
        {
            bool locked = false;
            byte[] bytes;
            ByteBuffer lockObject = default;
            try
            {
                System.Threading.Monitor.Enter(lockObject = received_, ref locked);
                bytes = received_.RawBuffer();
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            return bytes;
        }
        public void AppendReceived(byte[] data, int offset, int length)
        {
            bool locked = false;
            ByteBuffer lockObject = default;
            try
            {
                System.Threading.Monitor.Enter(lockObject = received_, ref locked);
                received_.AppendRange(data, offset, offset + length);
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// A count equal to the whole length resets the buffer with ResetCapacity; any other count
        /// goes through RemoveRange from the front.
        /// </summary>
        public void DiscardReceived(int count)
        {
            bool locked = false;
            ByteBuffer lockObject = default;
            try
            {
                System.Threading.Monitor.Enter(lockObject = received_, ref locked);
                if (count == received_.Length())
                {
                    received_.ResetCapacity();
                }
                else
                {
                    received_.RemoveRange(0, count);
                }
            }
            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        public string GetChannelType()
        {
            return chid_;
        }
        public string GetChannelData()
        {
            return ctype_;
        }
        public int GetLocalChannel()
        {
            return this.lcl_channel_;
        }
        public int GetRemoteWindow()
        {
            return remote_window_;
        }
        public int GetMaxPacket()
        {
            return max_packet_;
        }
        public int GetExitCode()
        {
            return exit_code_;
        }
        public int GetRemoteChannel()
        {
            return rmt_channel_;
        }
        public long GetRemoteCapacity()
        {
            return remote_capacity_;
        }
        public int GetInitialWindow()
        {
            return this.initial_window_;
        }
        /// <summary>
        /// The window and capacity counters have no bounds checks, so a reduction larger than the
        /// current value leaves them negative; SetAccepting treats a window of zero or less as
        /// exhausted.
        /// </summary>
        public void ReduceRemoteWindow(int count)
        {
            remote_window_ -= count;
        }
        public void ReduceRemoteCapacity(int count)
        {
            remote_capacity_ -= count;
        }
        public void AddRemoteWindow(int count)
        {
            remote_window_ += count;
        }
        public void AddRemoteCapacity(int count)
        {
            remote_capacity_ += count;
        }
        /// <summary>
        /// Asks the session to send a window adjust for this channel; it needs a non-null session.
        /// </summary>
        public void Unregister()
        {
            input_session_.SendWindowAdjust(this);
        }
        /// <summary>
        /// The change is applied only when it differs from the current value, a session is present
        /// and the session reports keys established; otherwise the call is ignored. Turning
        /// accepting back on while the remote window is zero or less sends a window adjust through
        /// Unregister.
        /// </summary>
        public void SetAccepting(bool value)
        {
            if (accepting_ != value)
            {
                if (input_session_ == null)
                {
                    return;
                }
                if (input_session_.IsKeysEstablished())
                {
                    accepting_ = value;
                    if (accepting_ && this.GetRemoteWindow() <= 0)
                    {
                        Unregister();
                    }
                }
            }
        }
        public bool IsAccepting()
        {
            return accepting_;
        }
        public void Send(byte[] data)
        {
            SendRange(data, 0, data.Length);
        }
        /// <summary>
        /// Routes through SendChannelDataWithWindow when the session's fw() is positive and through
        /// SendChannelDataChunked otherwise; with no session the data is dropped.
        /// </summary>
        public void SendRange(byte[] data, int offset, int length)
        {
            if (input_session_ != null)
            {
                if (input_session_.fw() > 0)
                {
                    input_session_.SendChannelDataWithWindow(this, data, offset, length);
                }
                else
                {
                    input_session_.SendChannelDataChunked(this, data, offset, length);
                }
            }
        }
        /// <summary>
        /// Unlike SendRange, this always uses SendChannelDataWithWindow.
        /// </summary>
        public void EnqueueRange(byte[] data, int offset, int length)
        {
            if (this.input_session_ != null)
            {
                input_session_.SendChannelDataWithWindow(this, data, offset, length);
            }
        }
        public bool IsStandardData()
        {
            return extended_type_ == 0;
        }
        public void SetExitCode(int value)
        {
            exit_code_ = value;
        }
        public int GetExtendedType()
        {
            return extended_type_;
        }
        public void SetExtendedType(int value)
        {
            extended_type_ = value;
        }
        public bool IsEofSent()
        {
            return eof_sent_;
        }
        public void SetEofSent(bool value)
        {
            eof_sent_ = value;
        }
        /// <summary>
        /// The session is detached before the message is built, so a second call, or any SendRange
        /// afterwards, does nothing. eof_sent_ stays true even when the message is not sent because
        /// Sb() is false.
        /// </summary>
        public void SendEof()
        {
            SshTransportBase session;
            PacketBuffer packet;
            if (eof_sent_ || input_session_ == null)
            {
                return;
            }
            session = input_session_;
            input_session_ = null;
            eof_sent_ = true;
            packet = ChannelMessageCodec.CreateByteMessage(97);
            packet.WriteInt32(rmt_channel_);
            if (session.Sb())
            {
                session.SendPlainPacket(packet);
            }
        }
        public void SetClosing(bool value)
        {
            closing_ = value;
        }
        /// <summary>
        /// closing_ is set even when nothing was sent, so only the first call can send;
        /// SetClosing(false) is needed before another close can go out.
        /// </summary>
        public void SendClose()
        {
            PacketBuffer packet;
            if (!closing_ && input_session_ != null)
            {
                packet = ChannelMessageCodec.CreateByteMessage(96);
                packet.WriteInt32(rmt_channel_);
                if (input_session_.Sb())
                {
                    input_session_.SendPlainPacket(packet);
                }
            }
            closing_ = true;
        }
        /// <summary>
        /// Unlike the other send paths, this does not check the session, so one must be set.
        /// </summary>
        public void SendPacket(PacketBuffer packet)
        {
            input_session_.SendPlainPacket(packet);
        }
        public override object Clone()
        {
            throw new ArchiveException(702, "Clone is not supported by SSHChannel.");
        }
        /// <summary>
        /// Limits a send to the initial window minus 48, or to fallbackSize minus 48 when that is
        /// negative, and then to the remote capacity. For example, initial window 32768, length
        /// 40000 and capacity 1000 give 32720 and then 1000. The result never exceeds length, so it
        /// fits back into an int.
        /// </summary>
        public int ClampLength(int length, int fallbackSize)
        {
            long count = 0;
            int psz = GetInitialWindow() - 48;
            if (psz < 0)
            {
                psz = fallbackSize - 48;
            }
            count = length < psz ? length : psz;
            count = count < GetRemoteCapacity() ? count : GetRemoteCapacity();
            return (int)count;
        }
        public void SetSession(SshTransportBase session)
        {
            input_session_ = session;
        }
        public SshTransportBase GetSession()
        {
            return input_session_;
        }
        public void SetReceiveBlocking(bool value)
        {
            received_.SetGrowable(value);
        }
        protected internal virtual void OnPacketReceived(PacketBuffer packet)
        {
        }
    }
}
