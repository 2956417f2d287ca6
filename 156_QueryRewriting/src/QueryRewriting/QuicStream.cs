/*
 * Carries one stream of a connection. Write buffers outgoing bytes and DequeueFrame cuts them into
 * frames, while ReceiveFrame reassembles incoming stream frames. The two low bits of the stream id
 * give its type, which decides who may write and which closing frames BuildFrames produces. Each
 * sent frame stays in a table keyed by offset until OnFrameAcked drops it or OnFrameLost moves it
 * to a resend list, and DequeueFrame drains that list before new data. Writable space is the
 * smallest of the stream's flow-control allowance, the connection window and a 1 MiB cap on bytes
 * written but not yet acknowledged.
 */
namespace QueryRewriting
{
    using System;
    using global::System.Collections;

    internal sealed class QuicStream : Asn1Base
    {
        public QuicStream(QuicConnection cacheConnection, long id)
        {
            // id & 3 always yields 0 to 3, the four types handled in Validate and in the close
            // helpers.
            m_direction = (int)(id & 0x3);
            m_id = id;
            m_cacheConnection = cacheConnection;

            TransportParameters parameters = cacheConnection.GetTlsHandshake().ParseTransportParameters();
            long maxStreams = parameters.D;
            // Bidirectional streams pick N when this side opened the stream (type 0 on a client,
            // type 1 on a server) and V otherwise; unidirectional streams keep D.
            if (m_direction == 0 || m_direction == 1)
            {
                maxStreams = (m_direction == 0 && cacheConnection.IsClient()) 
                          || (m_direction == 1 && !cacheConnection.IsClient()) 
                             ? parameters.N : parameters.V;
            }

            m_sender = new StreamFlowController(cacheConnection, m_id, cacheConnection.GetInitialStreamWindow(), 
                                cacheConnection.GetStreamWindowLimit(), maxStreams);
        }
        
        public int Write(byte[] buffer, int offset, int count, bool finished)
        {
            Validate();

            // Takes only as much as fits. Example: count 5000 with 3000 writable buffers 3000
            // bytes and records 3000 for WrittenLength, then throws.
            m_outLength = (int)Math.Min(count, GetWritableBytes());
            if (m_outLength > 0)
            {
                m_outStream.J(buffer, offset, m_outLength);
            }
            
            // Bytes count from the moment they are buffered and leave this total only on
            // acknowledgement, so unsent data also uses up the 1 MiB cap.
            m_holeStreamBytes += m_outLength;
            if (m_outLength < count)
            {
                // The blocked flag is only set when the connection's ay() is 0; it is what makes
                // the next OnFrameAcked notify the connection.
                m_isWriteBlocked = m_cacheConnection.ay() == 0;
                throw new PgpException(135, "Operation would block.");
            }
            
            m_hasWriteOutData = true;
            // The fin request is only recorded when the whole write fit, because a partial write
            // throws before reaching this line.
            m_isFinQueued = finished;

            return m_outLength;
        }

        public byte[] ReceiveFrame(StreamFrame send)
        {
            m_hasWriteOutData = true;
            // The OR keeps a fin once seen, even if later frames lack it.
            m_isFinReceived |= send.l();

            long offset = 0;
            if (send.D())
            {
                offset = send.I;
            }

            // The reassembler decides where the data goes; the codes -1, 0 and 1 only select a
            // debug message here.
            int res = m_inWindow.Y(offset, send.A);
            switch (res)
            {
                case -1:
                    m_cacheConnection.LogDebug("Duplicated Stream Frame received: stream id: " + send.hnb + ", offset: " + offset + ", expected offset: " + m_inWindow.R());
                    break;
                case 0:
                    break;
                case 1:
                    m_cacheConnection.LogDebug("Out of order Stream Frame received: stream id: " + send.hnb + ", offset: " + offset + ", expected offset: " + m_inWindow.R());
                    break;
            }
            
            byte[] res2 = m_inWindow.p();
            return res2;
        }

        public void OnStopSending(StopSendingFrame frame)
        {
            // Stop sending drops all unsent, lost and unacknowledged data and zeroes the byte
            // count; Validate then rejects any further write.
            m_outStream = new SendBuffer2();
            m_holeStreamList1.Clear();
            m_holeStreamList.Clear();
            m_holeStreamBytes = 0;
            m_isStopSendingArrived = true;
        }
        public void OnResetStream(ResetStreamFrame frame)
        {
            m_inWindow.W();
            m_isResetStreamArrived = true;
        }

        public void SetFinalSize(long appErrorCode)
        {
            // Setting all three flags makes IsClosed true, so from then on Write fails in Validate
            // and DequeueFrame returns null.
            m_isResetStreamArrived = true;
            m_isStopSendingArrived = true;
            m_isFinishedSent = true;
            m_appErrorCode = appErrorCode;
        }

        public StreamFrame DequeueFrame(int length)
        {
            if (!(!IsClosed() && HasPendingData()))
            {
                return null;
            }

            // Prevent Congestion
            if (length > m_sender.GetSendAllowance())
            {
                // A frame never exceeds the stream's send allowance, even when the caller offers
                // more room.
                length = (int)m_sender.GetSendAllowance();
            }

            StreamFrame send = null;
            if (m_holeStreamList1.Count > 0)
            {
                for (int i = 0; (i < m_holeStreamList1.Count); ++i)
                {
                    StreamFrame hsend = (StreamFrame)m_holeStreamList1[i];
                    // Lost frames are resent whole and never split: the first one that fits is
                    // taken, and larger ones wait for a bigger length.
                    if (length >= hsend.A.Length)
                    {
                        m_holeStreamList1.RemoveAt(i); send = hsend; break;
                    }
                }
            }

            if (send == null && m_outStream.b() > 0)
            {
                // New data starts at m_outOffset, which advances by the bytes actually taken, so
                // consecutive frames cover consecutive offsets.
                byte[] data = m_outStream.U(length);
                send = new StreamFrame(m_id, m_outOffset, data.Length, data, false);
                m_outOffset += data.Length;
            }
            
            if (send != null)
            {
                // A resent frame is charged again here, which balances the refund made in
                // OnFrameLost.
                m_sender.AddBytesSent(send.A.Length);
                // Keyed by starting offset, which is how OnFrameAcked and OnFrameLost find the
                // entry.
                DictionaryHelper.D(m_holeStreamList, send.I, send);
            }

            // The fin flag goes on the frame that empties the send buffer. A frame taken from the
            // lost list can also carry it when the buffer is already empty and it ends the stream.
            if (send != null && m_isFinQueued == true && m_outStream.b() <= 0
                && send.I + send.A.Length >= m_outOffset)
            {
                // Example: with the buffer empty and m_outOffset at 3000, a frame at offset 2000
                // with 1000 bytes reaches 3000 and gets the fin; a lost frame at offset 0 with
                // 1000 bytes does not.
                send.W(true);
            }

            return send;
        }

        public bool HasPendingData()
        {
            return ((m_outStream.b() > 0) || m_holeStreamList1.Count > 0);
        }

        public int GetPendingBytes()
        {
            // Counts buffered bytes plus the bytes of lost frames waiting to be resent;
            // GetWritableBytes subtracts this total from the window.
            int avaliableSize = m_outStream.b();
            if (m_holeStreamList1.Count > 0)
            {
                for (int i = 0; i < m_holeStreamList1.Count; ++i)
                {
                    StreamFrame hsend = (StreamFrame)m_holeStreamList1[i];
                    avaliableSize += hsend.A.Length;
                }
            }

            return avaliableSize;
        }

        public ObjectList2 BuildFrames()
        {
            ObjectList2 frames = new ObjectList2();

            // With no fin queued, error code 0 closes with an empty fin frame at the current
            // offset, and any other code closes with a reset frame carrying that code and offset.
            if (ShouldSendClose())
            {
                if (m_appErrorCode == 0)
                {
                    frames.Add(new StreamFrame(m_id, m_outOffset, 0, CryptoSettings.a, true));
                }
                else
                {
                    frames.Add(new ResetStreamFrame(m_id, m_appErrorCode, m_outOffset));
                }
            }

            // A bidirectional stream with no queued fin gets both a closing frame and a
            // stop-sending frame.
            if (IsReceivingSide())
            {
                frames.Add(new StopSendingFrame(m_id, m_appErrorCode));
            }

            return frames;
        }

        public void OnFrameAcked(StreamFrame keyframe)
        {
            // Acknowledged bytes leave m_holeStreamBytes, which frees room under the 1 MiB cap in
            // GetWritableBytes.
            m_holeStreamList.Remove(keyframe.I);
            m_holeStreamBytes -= keyframe.A.Length;
            if (m_isWriteBlocked)
            {
                // Only the first ack after a blocked write notifies the connection, through
                // OnStreamClosed.
                m_isWriteBlocked = false;
                m_cacheConnection.OnStreamClosed(m_id);
            }
        }

        public void OnFrameLost(StreamFrame keyframe)
        {
            m_holeStreamList.Remove(keyframe.I);
            // m_holeStreamBytes is not reduced because the data is still unacknowledged; the flow
            // controller is refunded so that the resend is not counted twice.
            m_holeStreamList1.Add(keyframe);
            m_sender.AddBytesSent(-1 * keyframe.A.Length);
        }

        public StreamFlowController GetFlowController()
        {
            return m_sender;
        }

        private bool ShouldSendClose() 
        {
            // A queued fin travels on the last data frame, so no separate closing frame is built.
            if (m_isFinQueued == true)
            {
                return false;
            }

            // Bidirectional streams always need a close from this side; unidirectional ones only
            // from the side that opened them.
            if (m_direction == 0 || m_direction == 1)
            {
                return true;
            }

            if (m_direction == 2)
            {
                return (m_cacheConnection.IsClient() == true);
            }

            if (m_direction == 3)
            {
                return (m_cacheConnection.IsClient() == false);
            }

            return false;
        }

        private bool IsReceivingSide()
        {
            // Stop-sending comes only from a side that receives on the stream: either side for
            // bidirectional streams, and the non-opening side for unidirectional ones.
            if (m_direction == 0 || m_direction == 1)
            {
                return true;
            }

            if (m_direction == 2)
            {
                return (m_cacheConnection.IsClient() == false);
            }

            if (m_direction == 3)
            {
                return (m_cacheConnection.IsClient() == true);
            }

            return false;
        }

        private void Validate()
        {
            if (m_isFinishedSent == true)
            {
                throw new PgpException(1003, "Cannot write to a closed stream");
            }

            if (m_isStopSendingArrived == true)
            {
                throw new PgpException(1003, "Cannot write to a stop sending stream");
            }

            switch (m_direction)
            {
                case 0: // client-initiated bidirectional
                    break;
                case 1: // server-initiated bidirectional
                    break;
                case 2: // client-initiated unidirectional
                    if (m_cacheConnection.IsClient() == false)
                    {
                        throw new PgpException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
                    }

                    break;
                case 3: // server-initiated unidirectional
                    if (m_cacheConnection.IsClient() == true)
                    {
                        throw new PgpException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
                    }

                    break;
            }
        }
        
        public long GetWritableBytes()
        {
            long streamFlowControlMaxData = m_sender.GetSendAllowance();
            int peerSendLength = GetPendingBytes();
            // Example: allowance 64000, connection window 50000, 10000 pending bytes and 1040000
            // unacknowledged bytes give min(50000 - 10000, 8576) = 8576; a negative result becomes
            // 0.
            int temp = 1048576 - m_holeStreamBytes;

            long connectionWindowSize = m_cacheConnection.GetAvailableConnectionWindow();
            connectionWindowSize = Math.Min(streamFlowControlMaxData, connectionWindowSize);
            connectionWindowSize -= peerSendLength;
            connectionWindowSize = Math.Min(connectionWindowSize, temp);

            long available = Math.Max(connectionWindowSize, 0);
            return available;
        }

        public QuicStream()
        {
        }

        public long GetStreamId() 
        { 
            long id = m_id; 
            return id; 
        }
        
        public int GetStreamType()
        { 
            int direction = m_direction;
            return direction; 
        }

        public int WrittenLength() 
        { 
            int outLength = m_outLength;
            return outLength;
        }
        
        public bool IsClosed()
        {
            bool isFinishedSent = m_isFinishedSent;
            return isFinishedSent;
        }
        
        public bool HasWriteCapacity()
        {
            // There is no capacity whenever the connection itself refuses to send, whatever the
            // stream windows allow.
            if (m_cacheConnection.IsSendAllowed() == false)
            {
                return false;
            }

            return (GetWritableBytes() > 0);
        }

        public bool HasWritten()
        {
            bool hasWriteOutData = m_hasWriteOutData;
            return hasWriteOutData;
        }
        
        public bool HasUnacked()
        {
            // True while any written byte is still unacknowledged, whether or not it has been
            // sent.
            bool isHoleArrived = (m_holeStreamBytes > 0);
            return isHoleArrived; 
        }

        public bool HasFinReceived()
        {
            bool isFinReceived = m_isFinReceived;
            return isFinReceived;            
        }

        private long m_id = 0;
        private int m_direction = 0;
        private bool m_isFinishedSent = false;
        private int m_outLength = 0;
        private bool m_isStopSendingArrived = false;
        private bool m_hasWriteOutData = false;
        private SendBuffer2 m_outStream = new SendBuffer2();
        private ObjectList2 m_holeStreamList1 = new ObjectList2();
        private Hashtable m_holeStreamList = new Hashtable();
        private int m_holeStreamBytes = 0;
        private long m_outOffset = 0;

        private bool m_isWriteBlocked = false;
        private bool m_isFinQueued = false;
        private bool m_isResetStreamArrived = false;
        private CryptoReassembler m_inWindow = new CryptoReassembler();

        private bool m_isFinReceived = false;

        private long m_appErrorCode = 0;

        private StreamFlowController m_sender = null;
        private QuicConnection m_cacheConnection = null;        
    }
}
