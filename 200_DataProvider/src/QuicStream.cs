/*
 * Tracks one QUIC stream in both directions. Outgoing bytes are buffered by Receive, cut into
 * StreamFrame objects by TakeFrame within flow-control credit, and then tracked until OnFrameAcked
 * or OnFrameLost. Incoming StreamFrames are reassembled through receiveStream. The low two bits of
 * the stream id fix the type, which decides who may write and which closing frames
 * GetPendingFrames emits. The StreamFlowController gsv is built in the constructor from transport
 * parameters, and GetSendableBytes combines it with connection credit and a per-stream cap of 1
 * MiB of unacknowledged data.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// A mechanism for sending, receiving and ordering datagrams associated with an ID
    /// </summary>
    internal sealed partial class QuicStream : BaseComponent
    {
        private long id;

        private int streamType;

        private bool closed;

        /// <summary>
        /// Bytes accepted by the most recent Receive call; it is set even when that call throws.
        /// </summary>
        private int lastWriteCount;

        private bool written;

        private bool blocked;

        /// <summary>
        /// Outgoing bytes not yet placed in a frame.
        /// </summary>
        private ReceiveBuffer sendBuffer;

        /// <summary>
        /// Frames reported lost; TakeFrame resends them ahead of new data.
        /// </summary>
        private ItemList lostFrames;

        /// <summary>
        /// Frames sent but not yet acknowledged, keyed by their stream offset.
        /// </summary>
        private System.Collections.Hashtable unackedFrames;

        /// <summary>
        /// Bytes accepted for sending and not yet acknowledged, whether they are buffered, in
        /// flight or lost.
        /// </summary>
        private int unackedBytes;

        /// <summary>
        /// The stream offset given to the next frame of new data.
        /// </summary>
        private long sendOffset;

        private bool stopSending;

        /// <summary>
        /// Set by the last fully accepted Receive call. TakeFrame puts FIN on the frame that drains
        /// the buffer once this is set.
        /// </summary>
        private bool finRequested;

        private CryptoStream receiveStream;

        private bool receiveClosed;

        private bool finalReceived;

        private long errorCode;

        public QuicStream(QuicConnection2 connection, long streamId)
        {
            this.id = 0L;
            this.streamType = 0;
            this.closed = false;
            this.lastWriteCount = 0;
            this.written = false;
            this.blocked = false;
            this.sendBuffer = new ReceiveBuffer();
            this.lostFrames = new ItemList();
            this.unackedFrames = new System.Collections.Hashtable();
            this.unackedBytes = 0;
            this.sendOffset = 0L;
            this.stopSending = false;
            this.finRequested = false;
            this.receiveStream = new CryptoStream();
            this.receiveClosed = false;
            this.finalReceived = false;
            this.errorCode = 0L;
            this.gsv = null;
            this.D = null;
            // The low two bits of the id give the stream type, 0 to 3.
            this.streamType = Convert.ToInt32(streamId & 3L);
            this.id = streamId;
            this.D = connection;
            TransportParameters parameters = connection.GetTlsSession().ReadTransportParameters();
            long initialWindow = parameters.InitialMaxStreamDataUni;
            // Types 2 and 3 keep InitialMaxStreamDataUni. For bidirectional streams this side
            // opened (type 0 on a client, type 1 on a server) the limit is
            // InitialMaxStreamDataBidiRemote; peer-opened ones use InitialMaxStreamDataBidiLocal.
            bool unidirectional = this.streamType != 0 && !(this.streamType == 1);
            if (!unidirectional)
            {
                initialWindow = ((this.streamType == 0 && connection.IsClient()) || (this.streamType == 1 && !connection.IsClient())) ? parameters.InitialMaxStreamDataBidiRemote : parameters.InitialMaxStreamDataBidiLocal;
            }
            this.gsv = new StreamFlowController(connection, this.id, connection.GetInitialStreamWindow(), connection.GetInitialConnectionWindow(), initialWindow);
        }

        /// <summary>
        /// Appends up to GetSendableBytes of data, starting at offset, to the send buffer. If fewer
        /// than count bytes fit, the accepted part stays buffered and counted, and error 135 is
        /// thrown; GetLastWriteCount then reports the accepted amount. Example: count 500 with 200
        /// sendable bytes buffers 200 bytes and throws.
        /// </summary>
        public int Receive(byte[] data, int offset, int count, bool fin)
        {
            this.EnsureWritable();
            this.lastWriteCount = System.Convert.ToInt32(System.Math.Min(Convert.ToInt64(count), this.GetSendableBytes()));
            bool check = this.lastWriteCount > 0;
            if (check)
            {
                this.sendBuffer.Qu(data, offset, this.lastWriteCount);
            }
            this.unackedBytes += this.lastWriteCount;
            check = this.lastWriteCount >= count;
            if (!check)
            {
                this.blocked = (this.D.fw() == 0);
                throw new ArchiveException(135, "Operation would block.");
            }
            // fin is recorded only when the whole write was accepted.
            this.written = true;
            this.finRequested = fin;
            int result = this.lastWriteCount;
            return result;
        }

        /// <summary>
        /// Adds an incoming frame to the reassembly buffer at its offset, or at 0 when the frame
        /// carries none. Statuses -1 (duplicate) and 1 (out of order) are only logged, and the
        /// result is read from receiveStream after the frame is added.
        /// </summary>
        public byte[] ReceiveStreamFrame(StreamFrame frame)
        {
            this.written = true;
            // Once a FIN has been seen, the flag stays set.
            this.finalReceived |= frame.HasFin();
            long offset = frame.HasOffset() ? frame.StreamOffset : 0L;
            int status = this.receiveStream.r(offset, frame.Data);
            byte[] result;
            switch (status)
            {
                case -1:
                    this.D.LogDebug("Duplicated Stream Frame received: stream id: " + frame.StreamId + ", offset: " + offset + ", expected offset: " + this.receiveStream.I());
                    break;
                case 0:
                    break;
                case 1:
                    this.D.LogDebug("Out of order Stream Frame received: stream id: " + frame.StreamId + ", offset: " + offset + ", expected offset: " + this.receiveStream.I());
                    break;
            }
            result = this.receiveStream.s();
            return result;
        }

        /// <summary>
        /// Drops all queued, lost and unacknowledged send data and sets stopSending, after which
        /// EnsureWritable refuses further writes.
        /// </summary>
        public void ResetStream(StopSendingFrame frame)
        {
            this.sendBuffer = new ReceiveBuffer();
            this.lostFrames.Clear();
            this.unackedFrames.Clear();
            this.unackedBytes = 0;
            this.stopSending = true;
        }

        /// <summary>
        /// Closes the receive side and marks it closed.
        /// </summary>
        public void StopSending(ResetStreamFrame frame)
        {
            this.receiveStream.j();
            this.receiveClosed = true;
        }

        /// <summary>
        /// Closes both directions and stores code. A nonzero code makes GetPendingFrames choose
        /// ResetStreamFrame over an empty FIN StreamFrame.
        /// </summary>
        public void AbortWriting(long code)
        {
            this.receiveClosed = true;
            this.stopSending = true;
            this.closed = true;
            this.errorCode = code;
        }

        /// <summary>
        /// Returns null when the stream is closed or has nothing pending. Lost frames that fit in
        /// maxLength are resent first; otherwise a new frame of up to maxLength bytes is cut from
        /// the buffer at sendOffset. maxLength is first lowered to the bytes left in the
        /// flow-control window.
        /// </summary>
        public StreamFrame TakeFrame(int maxLength)
        {
            StreamFrame result;
            bool setResult = !this.IsWriteOpen() && this.HasPendingData();
            if (setResult)
            {
                setResult = maxLength <= this.gsv.GetSendWindowAvailable();
                if (!setResult)
                {
                    // Example: a maxLength of 1200 with 800 window bytes left caps the frame at
                    // 800.
                    maxLength = System.Convert.ToInt32(this.gsv.GetSendWindowAvailable());
                }

                StreamFrame frame = null;
                setResult = this.lostFrames.Count > 0;
                if (setResult)
                {
                    // Only the first lost frame that fits is taken; larger ones wait for a call
                    // with a bigger maxLength.
                    for (int i = 0; i < this.lostFrames.Count; i++)
                    {
                        StreamFrame lost = (StreamFrame)this.lostFrames[i];
                        setResult = maxLength >= lost.Data.Length;
                        if (setResult)
                        {
                            this.lostFrames.RemoveAt(i);
                            frame = lost;
                            break;
                        }
                    }
                }

                setResult = frame != null || !(this.sendBuffer.U() > 0);
                if (!setResult)
                {
                    byte[] data = this.sendBuffer.U(maxLength);
                    frame = new StreamFrame(this.id, this.sendOffset, data.Length, data, false);
                    // A resent lost frame keeps its original offset, so sendOffset moves forward
                    // only for new data.
                    this.sendOffset += System.Convert.ToInt64(data.Length);
                }

                setResult = frame == null;
                if (!setResult)
                {
                    this.gsv.OnBytesSent(frame.Data.Length);
                    // Resent frames count against the window again because OnFrameLost gave their
                    // bytes back.
                    SystemUtils.SyncSet(this.unackedFrames, frame.StreamOffset, frame);
                }

                // FIN goes only on a frame that empties the buffer after FIN was requested and
                // ends the stream.
                setResult = frame == null || !this.finRequested || this.sendBuffer.U() != 0
                    || frame.StreamOffset + frame.Data.Length < this.sendOffset;
                // A resent frame that ends below sendOffset is not the end of the stream, so it
                // gets no FIN.
                if (!setResult)
                {
                    frame.SetFin(true);
                }

                result = frame;
            }
            else
            {
                result = null;
            }

            return result;
        }

        public bool HasPendingData()
        {
            bool result = this.sendBuffer.U() > 0 || this.lostFrames.Count > 0;
            return result;
        }

        /// <summary>
        /// Counts the buffered bytes plus the payload of every lost frame still waiting to be
        /// resent.
        /// </summary>
        public int PendingBytes()
        {
            int total = this.sendBuffer.U();
            bool hasLost = this.lostFrames.Count > 0;
            if (hasLost)
            {
                for (int i = 0; i < this.lostFrames.Count; i++)
                {
                    StreamFrame frame = (StreamFrame)this.lostFrames[i];
                    total += frame.Data.Length;
                }
            }

            int result = total;
            return result;
        }

        /// <summary>
        /// Builds the closing control frames. When NeedsFinalFrame holds, it adds an empty FIN
        /// StreamFrame at sendOffset, or a ResetStreamFrame if errorCode is nonzero. It adds a
        /// StopSendingFrame when NeedsStopSending holds. The list may come back empty.
        /// </summary>
        public ItemList GetPendingFrames()
        {
            ItemList frames = new ItemList();
            bool check = this.NeedsFinalFrame();
            if (check)
            {
                check = !(this.errorCode == 0L);
                if (!check)
                {
                    frames.Add(new StreamFrame(this.id, this.sendOffset, 0, ByteConstants.DefaultKey, true));
                }
                else
                {
                    frames.Add(new ResetStreamFrame(this.id, this.errorCode, this.sendOffset));
                }
            }

            check = this.NeedsStopSending();
            if (check)
            {
                frames.Add(new StopSendingFrame(this.id, this.errorCode));
            }

            ItemList result = frames;
            return result;
        }

        /// <summary>
        /// Forgets the acknowledged frame and its bytes. If an earlier write set blocked, the flag
        /// is cleared and the connection is notified through OnStreamCreated with this id.
        /// </summary>
        public void OnFrameAcked(StreamFrame frame)
        {
            this.unackedFrames.Remove(frame.StreamOffset);
            this.unackedBytes -= frame.Data.Length;
            bool wasBlocked = this.blocked;
            if (wasBlocked)
            {
                this.blocked = false;
                this.D.OnStreamCreated(this.id);
            }
        }

        /// <summary>
        /// Moves the frame to lostFrames for TakeFrame and returns its bytes to the flow-control
        /// window. unackedBytes stays unchanged because the data is still owed.
        /// </summary>
        public void OnFrameLost(StreamFrame frame)
        {
            this.unackedFrames.Remove(frame.StreamOffset);
            this.lostFrames.Add(frame);
            this.gsv.OnBytesSent(-1 * frame.Data.Length);
        }

        public StreamFlowController GetFlowController()
        {
            StreamFlowController result = this.gsv;
            return result;
        }

        /// <summary>
        /// Applies only while FIN has not been requested. It is true for bidirectional streams, and
        /// for a unidirectional stream only on the writing side: the client for type 2, the server
        /// for type 3.
        /// </summary>
        private bool NeedsFinalFrame()
        {
            bool result = false;
            bool check = !this.finRequested;
            if (check)
            {
                check = (this.streamType == 0 || this.streamType == 1);
                if (!check)
                {
                    check = (this.streamType == 2);
                    if (!check)
                    {
                        check = (this.streamType == 3);
                        if (check)
                        {
                            result = !this.D.IsClient();
                        }
                    }
                    else
                    {
                        result = this.D.IsClient();
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// True for bidirectional streams, and for unidirectional streams on the receiving side:
        /// the server for type 2, the client for type 3.
        /// </summary>
        private bool NeedsStopSending()
        {
            bool result = false;
            bool check = (this.streamType == 0 || this.streamType == 1);
            if (!check)
            {
                check = (this.streamType == 2);
                if (!check)
                {
                    check = (this.streamType == 3);
                    if (check)
                    {
                        result = this.D.IsClient();
                    }
                }
                else
                {
                    result = !this.D.IsClient();
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        // A client-initiated bidirectional stream: 0x00.
        // A server-initiated bidirectional stream: 0x01.
        // A client-initiated unidirectional stream: 0x02.
        // A server-initiated unidirectional stream: 0x03
        private void EnsureWritable()
        {
            // Throws error 1003 when the stream is closed, after stop sending, or when this side
            // only receives on a unidirectional stream.
            bool check = this.closed;
            if (check)
            {
                throw new ArchiveException(1003, "Cannot write to a closed stream");
            }

            check = this.stopSending;
            if (check)
            {
                throw new ArchiveException(1003, "Cannot write to a stop sending stream");
            }

            switch (this.streamType)
            {
                case 0:
                case 1:
                    break;
                case 2:
                    check = this.D.IsClient();
                    if (!check)
                    {
                        throw new ArchiveException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
                    }

                    break;
                case 3:
                    check = this.D.IsClient();
                    if (check)
                    {
                        throw new ArchiveException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
                    }

                    break;
            }
        }

        /// <summary>
        /// Takes the smaller of the stream window and the connection's sendable bytes, subtracts
        /// pending bytes, caps the result by the remaining buffer space and floors it at 0.
        /// Example: window 5000, connection 3000, pending 1000 leaves 2000; with 1,047,000 bytes
        /// unacknowledged, buffer space is 1576, so 1576 is returned.
        /// </summary>
        public long GetSendableBytes()
        {
            long window = this.gsv.GetSendWindowAvailable();
            int pending = this.PendingBytes();
            // Caps unacknowledged data per stream at 1048576 bytes.
            int bufferSpace = 1048576 - this.unackedBytes;
            long available = this.D.GetSendableBytes();
            available = System.Math.Min(window, available);
            available -= pending;
            available = System.Math.Min(available, bufferSpace);
            long result = System.Math.Max(available, 0L);
            return result;
        }

        /// <summary>
        /// Initializes a new instance of the QuicStream class
        /// </summary>
        public QuicStream()
        {
            // This constructor leaves D and gsv null, so methods that reach the connection or the
            // flow controller need the other constructor.
            this.id = 0L;
            this.streamType = 0;
            this.closed = false;
            this.lastWriteCount = 0;
            this.written = false;
            this.blocked = false;
            this.sendBuffer = new ReceiveBuffer();
            this.lostFrames = new ItemList();
            this.unackedFrames = new System.Collections.Hashtable();
            this.unackedBytes = 0;
            this.sendOffset = 0L;
            this.stopSending = false;
            this.finRequested = false;
            this.receiveStream = new CryptoStream();
            this.receiveClosed = false;
            this.finalReceived = false;
            this.errorCode = 0L;
            this.gsv = null;
            this.D = null;
        }

        /// <summary>
        /// Gets a value indicating the ID of the QuicStream
        /// </summary>
        public long GetId()
        {
            long result = this.id;
            return result;
        }

        /// <summary>
        /// Gets the type of the stream
        /// </summary>
        public int GetStreamType()
        {
            int result = this.streamType;

            return result;
        }

        /// <summary>
        /// Gets the number of bytes accepted by the last write
        /// </summary>
        public int GetLastWriteCount()
        {
            int result = this.lastWriteCount;
            return result;
        }

        /// <summary>
        /// Returns closed, so true means the stream has been closed, for example by AbortWriting;
        /// TakeFrame refuses to send in that case.
        /// </summary>
        public bool IsWriteOpen()
        {
            bool result = this.closed;
            return result;
        }

        /// <summary>
        /// Gets a value indicating whether the QuicStream can send data
        /// </summary>
        public bool CanSendData()
        {
            bool result;
            // No data can be sent while the connection cannot send packets; otherwise the answer
            // is whether any bytes are sendable.
            bool setResult = !this.D.CanSendPackets();
            if (setResult)
            {
                result = false;
            }
            else
            {
                result = this.GetSendableBytes() > 0L;
            }

            return result;
        }

        /// <summary>
        /// Gets a value indicating whether data has been written to the QuicStream
        /// </summary>
        public bool HasWritten()
        {
            bool result = this.written;
            return result;
        }

        public bool HasUnacked()
        {
            // True while any accepted bytes are still waiting for acknowledgement.
            bool result = this.unackedBytes > 0;
            return result;
        }

        public bool IsFinalReceived()
        {
            bool result = this.finalReceived;
            return result;
        }
    }
}
