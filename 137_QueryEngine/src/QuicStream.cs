/*
 * Holds one stream's send and receive state on a connection. Application writes go through
 * WriteData into sendBuffer, limited by GetWritableBytes. PopFrame then cuts StreamFrames from
 * retransmitFrames or sendBuffer, charges them to the StreamFlowControl in bnj and tracks them in
 * unackedFrames by offset until OnFrameAcked or RequeueFrame. Incoming StreamFrames are
 * reassembled by ReceiveData. The two low bits of the id give streamType, which decides the
 * initial window and who may write, end or stop the stream, while bufferedBytes caps
 * written-but-unacknowledged data at 1048576 bytes.
 */
namespace QueryEngine {
internal sealed partial class QuicStream : CloneableBase {
    private long streamId;
    private int streamType;
    private bool closed;
    private int lastWriteLength;
    private bool hasActivity;
    private bool writeBlocked;
    private ChunkBuffer sendBuffer;
    private ObjectList retransmitFrames;
    private System.Collections.Hashtable unackedFrames;
    private int bufferedBytes;
    private long sendOffset;
    private bool stopSendingReceived;
    private bool finRequested;
    private CryptoStreamReassembler receiveBuffer;
    private bool resetReceived;
    private bool finalFrameReceived;
    private long errorCode;

    public QuicStream(QuicConnection connection, long id) {
        streamId = 0L;
        streamType = 0;
        closed = false;
        lastWriteLength = 0;
        hasActivity = false;
        writeBlocked = false;
        sendBuffer = new ChunkBuffer();
        retransmitFrames = new ObjectList();
        unackedFrames = new System.Collections.Hashtable();
        bufferedBytes = 0;
        sendOffset = 0L;
        this.stopSendingReceived = false;
        finRequested = false;
        receiveBuffer = new CryptoStreamReassembler();
        this.resetReceived = false;
        finalFrameReceived = false;
        errorCode = 0L;
        bnj = null;
        bnk = null;
        // Following StreamManager's id scheme, type 0 is client-initiated bidirectional, 1
        // server-initiated bidirectional, and 2 and 3 the unidirectional forms; e.g. id 7 gives
        // type 3.
        streamType = (int) (id & 3L);
        streamId = id;
        bnk = connection;
        TransportParameters parameters = connection.GetTlsSession().GetLocalTransportParameters();
        long windowSize = parameters.InitialMaxStreamDataUni;

        if (streamType == 0 || streamType == 1) {
            // A bidirectional stream the peer opened (type 0 on a server, type 1 on a client)
            // takes the remote bidirectional window, and one opened locally takes the local one;
            // unidirectional streams keep InitialMaxStreamDataUni.
            windowSize = streamType == 0 && connection.IsServer() || streamType == 1 && !connection.IsServer() ? parameters.InitialMaxStreamDataBidiRemote : parameters.InitialMaxStreamDataBidiLocal;
        }

        bnj = new StreamFlowControl(connection, streamId, connection.GetStreamReceiveWindow(), connection.GetConnectionReceiveWindow(), windowSize);
    }

    public int WriteData(byte[] data, int offset, int length, bool fin) {
        CheckWritable();
        // Accepts only what fits: with 5000 requested and 3000 writable, 3000 bytes are buffered,
        // lastWriteLength becomes 3000 and the call then throws.
        lastWriteLength = (int) System.Math.Min((long) length, GetWritableBytes());

        if (lastWriteLength > 0) {
            sendBuffer.Append(data, offset, lastWriteLength);
        }

        bufferedBytes += lastWriteLength;

        // On a partial write the accepted bytes stay buffered and are reported only through
        // GetLastWriteLength; fin and hasActivity are not recorded. writeBlocked makes
        // OnFrameAcked notify the connection later.
        if (lastWriteLength < length) {
            writeBlocked = ((ThreadedSession) bnk).GetDbcsFlag() == 0;
            throw new CertificateException(135, "Operation would block.");
        }

        hasActivity = true;
        finRequested = fin;
        int response = lastWriteLength;
        return response;
    }

    public byte[] ReceiveData(StreamFrame frame) {
        hasActivity = true;
        // Stays true once any frame has carried FIN.
        finalFrameReceived |= frame.HasFin();
        long offset = frame.HasOffset() ? frame.Offset : 0L;
        int result = receiveBuffer.ReceiveData(offset, frame.Data);

        // Results -1 and 1 only log; the assembled data is returned in every case.
        switch (result) {
            case -1:
                bnk.LogDebug("Duplicated Stream Frame received: stream id: " + frame.StreamId + ", offset: " + offset + ", expected offset: " + receiveBuffer.GetReadOffset());
                break;
            case 0:
                break;
            case 1:
                bnk.LogDebug("Out of order Stream Frame received: stream id: " + frame.StreamId + ", offset: " + offset + ", expected offset: " + receiveBuffer.GetReadOffset());
                break;
        }

        byte[] response = receiveBuffer.GetAssembledData();
        return response;
    }

    /// <summary>
    /// Drops all unsent, queued and unacknowledged data and zeroes bufferedBytes; CheckWritable
    /// then rejects further writes.
    /// </summary>
    public void HandleStopSending(StopSendingFrame frame) {
        sendBuffer = new ChunkBuffer();
        retransmitFrames.Clear();
        unackedFrames.Clear();
        bufferedBytes = 0;
        this.stopSendingReceived = true;
    }

    public void HandleStreamReset(ResetStreamFrame frame) {
        receiveBuffer.Reset();
        this.resetReceived = true;
    }

    /// <summary>
    /// A nonzero code makes GetControlFrames emit a ResetStreamFrame instead of an empty FIN frame.
    /// </summary>
    public void ResetStream(long code) {
        this.resetReceived = true;
        this.stopSendingReceived = true;
        closed = true;
        errorCode = code;
    }

    public StreamFrame PopFrame(int maxLength) {
        StreamFrame response;

        if (IsStreamClosed() || !HasDataToSend()) {
            response = null;
        }
        else {
            // The frame size is also limited by the stream's flow-control window.
            if (maxLength > bnj.GetAvailableWindow()) {
                maxLength = (int) bnj.GetAvailableWindow();
            }

            StreamFrame frame = null;

            // The first queued retransmission that fits whole is resent as is; a frame larger than
            // maxLength stays queued, so if sendBuffer is also empty the result is null even
            // though HasDataToSend was true.
            if (retransmitFrames.Count > 0) {
                for (int i = 0; i < retransmitFrames.Count; i++) {
                    StreamFrame queued = (StreamFrame) retransmitFrames[i];

                    if (maxLength >= queued.Data.Length) {
                        retransmitFrames.RemoveAt(i);
                        frame = queued;
                        break;
                    }
                }
            }

            if (frame == null && sendBuffer.GetBufferedLength() > 0) {
                // New data starts at sendOffset, which then advances by the bytes taken.
                byte[] data = sendBuffer.ReadBytes(maxLength);
                frame = new StreamFrame(streamId, sendOffset, data.Length, data, false);
                sendOffset += data.Length;
            }

            if (frame != null) {
                // Each frame handed out is charged to flow control and kept by offset until
                // acknowledged or requeued.
                bnj.AddBytesSent(frame.Data.Length);
                SystemUtils.SyncSet(unackedFrames, frame.Offset, frame);
            }

            // FIN goes on the frame that empties the send buffer after the application asked for
            // it, and only when that frame ends the stream.
            if (frame != null && finRequested && sendBuffer.GetBufferedLength() == 0
                && frame.Offset + frame.Data.Length >= sendOffset) {
                frame.HasFin(true);
            }

            response = frame;
        }

        return response;
    }

    public bool HasDataToSend() {
        bool response = sendBuffer.GetBufferedLength() > 0 || retransmitFrames.Count > 0;
        return response;
    }

    public int GetPendingLength() {
        int length = sendBuffer.GetBufferedLength();

        if (retransmitFrames.Count > 0) {
            for (int i = 0; i < retransmitFrames.Count; i++) {
                StreamFrame queued = (StreamFrame) retransmitFrames[i];
                length += queued.Data.Length;
            }
        }

        int response = length;
        return response;
    }

    public ObjectList GetControlFrames() {
        ObjectList response = new ObjectList();

        // errorCode 0 gives an empty FIN frame at the current sendOffset; otherwise a
        // ResetStreamFrame carries that code with sendOffset as the final size.
        if (CanSendFinalFrame()) {
            if (errorCode == 0L) {
                response.Add(new StreamFrame(streamId, sendOffset, 0, SessionBase.EmptyBytes, true));
            }
            else {
                response.Add(new ResetStreamFrame(streamId, errorCode, sendOffset));
            }
        }

        if (CanSendStopSending()) {
            response.Add(new StopSendingFrame(streamId, errorCode));
        }

        return response;
    }

    public void OnFrameAcked(StreamFrame frame) {
        unackedFrames.Remove(frame.Offset);
        // Frees room under the 1048576 cap that GetWritableBytes applies.
        bufferedBytes -= frame.Data.Length;

        // A write that hit the limit learns it can resume through the connection's OnStreamOpened.
        if (writeBlocked) {
            writeBlocked = false;
            bnk.OnStreamOpened(streamId);
        }
    }

    public void RequeueFrame(StreamFrame frame) {
        unackedFrames.Remove(frame.Offset);
        retransmitFrames.Add(frame);
        // Refunds the bytes to flow control so PopFrame can charge them again; bufferedBytes is
        // unchanged because the data is still unacknowledged.
        bnj.AddBytesSent(-1 * frame.Data.Length);
    }

    public StreamFlowControl GetFlowController() {
        StreamFlowControl response = bnj;
        return response;
    }

    /// <summary>
    /// False once finRequested is set; otherwise true for bidirectional streams, for type 2 only on
    /// a server and for type 3 only on a client.
    /// </summary>
    private bool CanSendFinalFrame() {
        bool response;

        if (finRequested) {
            response = false;
        }
        else if (streamType == 0 || streamType == 1) {
            response = true;
        }
        else if (streamType == 2) {
            response = bnk.IsServer();
        }
        else if (streamType == 3) {
            response = !bnk.IsServer();
        }
        else {
            response = false;
        }

        return response;
    }

    private bool CanSendStopSending() {
        bool response;

        if (streamType == 0 || streamType == 1) {
            response = true;
        }
        else if (streamType == 2) {
            response = !bnk.IsServer();
        }
        else if (streamType == 3) {
            response = bnk.IsServer();
        }
        else {
            response = false;
        }

        return response;
    }

    private void CheckWritable() {
        if (closed) {
            throw new CertificateException(1003, "Cannot write to a closed stream");
        }

        if (this.stopSendingReceived) {
            throw new CertificateException(1003, "Cannot write to a stop sending stream");
        }

        switch (streamType) {
            case 0:
                break;
            case 1:
                break;
            case 2:
                if (!bnk.IsServer()) {
                    throw new CertificateException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
                }

                break;
            case 3:
                if (!bnk.IsServer()) {
                    throw new CertificateException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
                }

                break;
        }
    }

    public long GetWritableBytes() {
        long streamWindow = bnj.GetAvailableWindow();
        int pending = GetPendingLength();
        // At most 1048576 bytes may be written but not yet acknowledged.
        int bufferRoom = 1048576 - bufferedBytes;
        long writable = bnk.GetAvailableSendWindow();

        // Smaller of stream and connection windows, less data already waiting, capped by buffer
        // room, never negative: windows 50000 and 30000 with 10000 pending and 1040000 buffered
        // give min(20000, 8576) = 8576.
        writable = System.Math.Min(streamWindow, writable);
        writable -= pending;
        writable = System.Math.Min(writable, (long) bufferRoom);

        long response = System.Math.Max(writable, 0L);
        return response;
    }

    /// <summary>
    /// Leaves bnj and bnk null, unlike the constructor that takes a connection.
    /// </summary>
    public QuicStream() {
        streamId = 0L;
        streamType = 0;
        closed = false;
        lastWriteLength = 0;
        hasActivity = false;
        writeBlocked = false;
        sendBuffer = new ChunkBuffer();
        retransmitFrames = new ObjectList();
        unackedFrames = new System.Collections.Hashtable();
        bufferedBytes = 0;
        sendOffset = 0L;
        this.stopSendingReceived = false;
        finRequested = false;
        receiveBuffer = new CryptoStreamReassembler();
        this.resetReceived = false;
        finalFrameReceived = false;
        errorCode = 0L;
        bnj = null;
        bnk = null;
    }

    public long GetStreamId() {
        long response = streamId;
        return response;
    }

    public int GetStreamType() {
        int response = streamType;
        return response;
    }

    public int GetLastWriteLength() {
        int response = lastWriteLength;
        return response;
    }

    public bool IsStreamClosed() {
        bool response = closed;
        return response;
    }

    public bool CanWriteData() {
        bool response;

        // A connection that is not accepting packets makes the stream unwritable whatever the
        // windows allow.
        if (!bnk.IsAcceptingPackets()) {
            response = false;
        }
        else {
            response = GetWritableBytes() > 0L;
        }

        return response;
    }

    public bool GetHasActivity() {
        bool response = hasActivity;
        return response;
    }

    public bool HasBufferedBytes() {
        bool response = bufferedBytes > 0;
        return response;
    }

    public bool GetIsFinalFrame() {
        bool response = finalFrameReceived;
        return response;
    }
}
}
