/*
 * Keeps the send and receive state of one QUIC stream, whose type is the low two bits of its id.
 * Bytes accepted by o are queued in mReadBuffer. B cuts them into frames at increasing offsets,
 * charges each frame to gob and files it by offset until T(ICR) acknowledges it or D moves it to a
 * resend queue, which B drains first. Writable room comes from e(), which bounds buffered and
 * unacknowledged bytes by gob, J.vj() and a 1048576-byte cap. Incoming frames pass through e(ICR)
 * into mReceive, while h, v and x shut down the send or receive side.
 */
namespace fi240Q
{
    using System;
    using System.Collections;

    /// <summary>
    /// QUIC Streams
    /// </summary>
    internal sealed partial class IIA : Cje
    {
        private long m_id;

        /// <summary>
        /// Low two bits of the id. Types 0 and 1 are bidirectional and 2 and 3 unidirectional;
        /// CheckWritable and IsSendable decide from J.C() which side may write.
        /// </summary>
        private int m_type;

        private bool mClosed;

        /// <summary>
        /// Bytes the last o call accepted, even when that call then threw; m() reports it.
        /// </summary>
        private int mReadFilled;

        /// <summary>
        /// Set to true by o and by e(ICR), and read through iT.
        /// </summary>
        private bool mShouldSend;

        /// <summary>
        /// Set when o could not take every byte and J.NO() returned 0. The next acknowledgment
        /// clears it and calls J.MJR.
        /// </summary>
        private bool mInterrupted;

        /// <summary>
        /// Outgoing bytes accepted by o that B has not yet cut into frames; despite the name, this
        /// is the send buffer.
        /// </summary>
        private IKB mReadBuffer;

        /// <summary>
        /// Frames reported lost through D. B resends them before taking any new bytes.
        /// </summary>
        private CLQ mPendingReadFrames;

        /// <summary>
        /// Frames handed out by B that are not yet acknowledged or lost, keyed by their stream
        /// offset n.
        /// </summary>
        private Hashtable mPendingWriteFrames;

        /// <summary>
        /// Bytes accepted by o and not yet acknowledged, whether still buffered, queued for resend
        /// or in flight; e() caps this at 1048576.
        /// </summary>
        private int mPendingData;

        /// <summary>
        /// Stream offset of the next new byte that B takes from mReadBuffer; resent frames keep
        /// their own offsets.
        /// </summary>
        private long mOffset;

        private bool mStopSending;

        /// <summary>
        /// Set only by a write whose bytes were all accepted with fin true. B then flags FIN on the
        /// frame that ends at mOffset, and IsSendable treats the send side as finished.
        /// </summary>
        private bool mFin;

        /// <summary>
        /// Receive side: T places incoming data by offset, and n yields what e(ICR) returns.
        /// </summary>
        private IKO mReceive;

        private bool mFlowReset;

        /// <summary>
        /// Once any received frame carries FIN, this stays set; ik reports it.
        /// </summary>
        private bool mReceivedFin;

        /// <summary>
        /// Code stored by x. g() puts it into reset and stop-sending frames, and a zero value makes
        /// g() emit an empty FIN instead of a reset.
        /// </summary>
        private long mErrorCode;

        /// <summary>
        /// Construct Stream
        /// </summary>
        public IIA(IhN connection, long streamId)
        {
            this.m_id = 0;
            this.m_type = 0;
            this.mClosed = false;
            this.mReadFilled = 0;
            this.mShouldSend = false;
            this.mInterrupted = false;
            this.mReadBuffer = new IKB();
            this.mPendingReadFrames = new CLQ();
            this.mPendingWriteFrames = new Hashtable();
            this.mPendingData = 0;
            this.mOffset = 0;
            this.mStopSending = false;
            this.mFin = false;
            this.mReceive = new IKO();
            this.mFlowReset = false;
            this.mReceivedFin = false;
            this.mErrorCode = 0;
            this.gob = null;
            this.J = null;
            // For example, id 6 gives 6 & 3 = 2, a unidirectional type.
            this.m_type = (int)(streamId & 3);
            this.m_id = streamId;
            this.J = connection;
            IhY peerParams = connection.vm().Oh();
            long initLimit = peerParams.h;
            // Unidirectional streams keep peer limit h. Bidirectional ones use f for type 0 when
            // J.C() is true or type 1 when it is false, and X otherwise.
            bool flag = m_type != 0 && !(m_type == 1);
            if (!flag)
            {
                initLimit = m_type == 0 && connection.C() || m_type == 1 && !connection.C() ? peerParams.f : peerParams.X;
            }
            // gob starts at the chosen limit; e() and B read the sendable room from gob.MqN().
            this.gob = new IIW(connection, m_id, connection.y(), connection.j(), initLimit);
        }

        /// <summary>
        /// Reads the sequence of bytes from <paramref name="buffer"/> and advances
        /// the position within the buffer by the number of bytes read.
        /// </summary>
        public int o(byte[] buffer, int offset, int count, bool fin)
        {
            // A closed, stop-sending or wrong-direction stream throws IUF 1003 before any byte is
            // taken.
            CheckWritable();
            // Takes at most e() bytes. For example, count 5000 with e() returning 3000 buffers
            // 3000 bytes.
            mReadFilled = (int)Math.Min(count, e());
            int num;
            if (mReadFilled > 0)
            {
                mReadBuffer.Q(buffer, offset, mReadFilled);
            }

            mPendingData += mReadFilled;
            // A partial write keeps the bytes it took and counts them in mPendingData, but records
            // neither fin nor mShouldSend. The caller gets IUF 135 and can read the accepted count
            // from m().
            bool flag = mReadFilled < count;
            if (!flag)
            {
                mShouldSend = true;
                mFin = fin;
                num = mReadFilled;
                return num;
            }

            mInterrupted = J.NO() == 0;
            throw new IUF(135, "Operation would block.");
        }

        /// <summary>
        /// Handle send data stream frame.
        /// </summary>
        public byte[] e(ICR dataStreamFrame)
        {
            mShouldSend = true;
            // The |= keeps FIN set once seen, even if a later frame lacks it.
            mReceivedFin |= dataStreamFrame.w();
            // A frame without an offset field is treated as starting at 0.
            long offset = dataStreamFrame.s() ? dataStreamFrame.n : 0L;
            // mReceive.T returns -1 for data already received and 1 for data ahead of the expected
            // offset. Both cases are only logged, and any other result is not logged.
            int num = mReceive.T(offset, dataStreamFrame.Y);
            byte[] result;
            int num2 = num;
            object[] array;
            switch (num2)
            {
                case -1:
                {
                    IhN iHN = J;
                    array = new object[6];
                    array[0] = "Duplicated Stream Frame received: stream id: ";
                    array[1] = dataStreamFrame.gnf;
                    array[2] = ", offset: ";
                    array[3] = offset;
                    array[4] = ", expected offset: ";
                    array[5] = mReceive.g();
                    iHN.I(string.Concat(array));
                    break;
                }

                case 1:
                {
                    IhN iHN2 = J;
                    array = new object[6];
                    array[0] = "Out of order Stream Frame received: stream id: ";
                    array[1] = dataStreamFrame.gnf;
                    array[2] = ", offset: ";
                    array[3] = offset;
                    array[4] = ", expected offset: ";
                    array[5] = mReceive.g();
                    iHN2.I(string.Concat(array));
                    break;
                }
            }

            // The result comes from mReceive.n() in every case, including duplicate and
            // out-of-order frames.
            result = mReceive.n();
            return result;
        }

        /// <summary>
        /// Handle Stop Sending Frame
        /// </summary>
        public void h(ICW stopSendingFrame)
        {
            // Drops all unsent, resent and in-flight data and zeroes the unacknowledged count, so
            // A() becomes false. mStopSending then makes CheckWritable reject further writes.
            this.mReadBuffer = new IKB();
            this.mPendingReadFrames.Clear();
            this.mPendingWriteFrames.Clear();
            this.mPendingData = 0;
            this.mStopSending = true;
        }

        /// <summary>
        /// Handle Flow Control
        /// </summary>
        public void v(ICP frame)
        {
            mReceive.h();
            mFlowReset = true;
        }

        /// <summary>
        /// Clear stream
        /// </summary>
        public void x(long resetStreamFrame)
        {
            // Closing makes B return null and CheckWritable throw; g() later reports the stored
            // error code.
            mFlowReset = true;
            mStopSending = true;
            mClosed = true;
            mErrorCode = resetStreamFrame;
        }

        /// <summary>
        /// Gets a QUIC packet.
        /// </summary>
        public ICR B(int payloadSize)
        {
            ICR result;
            // Produces nothing for a closed stream, or when A() finds neither buffered nor resend
            // data.
            bool flag = !z() && A();
            if (!flag)
            {
                result = null;
            }
            else
            {
                // A frame may not exceed gob.MqN(); for example, payloadSize 1200 with MqN 500
                // becomes 500.
                flag = payloadSize <= gob.MqN();
                if (!flag)
                {
                    payloadSize = (int)gob.MqN();
                }

                ICR iCR = null;
                // First fit: the first queued resend frame whose data fits is taken whole with its
                // old offset. Larger frames wait for a bigger payload.
                for (int num = 0; num < mPendingReadFrames.Count; num++)
                {
                    ICR iCR2 = (ICR)mPendingReadFrames[num];
                    flag = payloadSize < iCR2.Y.Length;
                    if (!flag)
                    {
                        mPendingReadFrames.RemoveAt(num);
                        iCR = iCR2;
                        break;
                    }
                }

                // New bytes are cut only when no resend frame was taken. If resend frames exist
                // but none fit and the buffer is empty, the result is null.
                flag = iCR != null || !(mReadBuffer.C() > 0);
                if (!flag)
                {
                    byte[] array = mReadBuffer.o(payloadSize);
                    iCR = new ICR(m_id, (long)mOffset, array.Length, array, false);
                    mOffset += array.Length;
                }

                flag = iCR == null;
                if (!flag)
                {
                    // Charges the frame length to gob and files the frame by offset until T(ICR)
                    // or D settles it; D reverses the charge.
                    gob.MJi(iCR.Y.Length);
                    KWN.v(mPendingWriteFrames, iCR.n, iCR);
                }

                // FIN is set only on the frame that drains the write buffer after fin was
                // requested and ends the stream.
                flag = !mFin || mReadBuffer.C() != 0 || iCR == null || iCR.n + iCR.Y.Length < mOffset;
                // Example: with fin requested and the buffer empty, a new frame at offset 1000 of
                // 200 bytes reaches mOffset 1200 and gets FIN. A resent frame at offset 0 of 200
                // bytes does not.
                if (!flag)
                {
                    iCR.g(true);
                }

                result = iCR;
            }

            return result;
        }

        /// <summary>
        /// Check if there is any reliable retransmitted data to send (Control QUIC Frames included).
        /// </summary>
        public bool A()
        {
            // Counts resend frames as well as buffered bytes; frames in flight do not count.
            bool result = mReadBuffer.C() > 0 || mPendingReadFrames.Count > 0;
            return result;
        }

        /// <summary>
        /// Get pending data.
        /// </summary>
        public int T()
        {
            // Sum of buffered bytes and resend-frame lengths, which e() subtracts from the window.
            // For example, 300 buffered bytes plus frames of 100 and 50 give 450.
            int num = mReadBuffer.C();
            for (int num2 = 0; num2 < mPendingReadFrames.Count; num2++)
            {
                ICR iCR = (ICR)mPendingReadFrames[num2];
                num += iCR.Y.Length;
            }

            int result = num;
            return result;
        }

        /// <summary>
        /// Get Unacknowledged data.
        /// </summary>
        public CLQ g()
        {
            // Builds the closing frames, despite the summary. A finished unidirectional stream on
            // its sending side gets an empty list.
            CLQ cLQ = new CLQ();
            // A send side that has not finished yet emits an empty FIN frame when there is no
            // error code, and a reset frame carrying the error code and final offset otherwise.
            bool flag = !IsSendable();
            if (!flag)
            {
                flag = !(mErrorCode == 0);
                if (!flag)
                {
                    cLQ.Add(new ICR(m_id, mOffset, 0, CtB.W, true));
                }
                else
                {
                    cLQ.Add(new ICP(m_id, mErrorCode, mOffset));
                }
            }

            // Bidirectional streams always pass this test, so they get both frames unless mFin is
            // set.
            flag = !IsReceivable();
            if (!flag)
            {
                cLQ.Add(new ICW(m_id, mErrorCode));
            }

            return cLQ;
        }

        /// <summary>
        /// Handle acknowledgment.
        /// </summary>
        public void T(ICR dataStreamFrame)
        {
            // Acknowledged bytes leave the unacknowledged count, which frees room in e().
            mPendingWriteFrames.Remove(dataStreamFrame.n);
            mPendingData -= dataStreamFrame.Y.Length;
            // A write that hit would-block is reported once, with this stream id, to J.MJR on the
            // next acknowledgment.
            bool flag = !mInterrupted;
            if (!flag)
            {
                mInterrupted = false;
                J.MJR(m_id);
            }
        }

        /// <summary>
        /// Handle not acknowledgment.
        /// </summary>
        public void D(ICR dataStreamFrame)
        {
            // Moves a lost frame from in flight to the resend queue and takes its length back from
            // gob, because B charges it again when resending.
            mPendingWriteFrames.Remove(dataStreamFrame.n);
            mPendingReadFrames.Add(dataStreamFrame);
            gob.MJi(-1 * dataStreamFrame.Y.Length);
        }

        /// <summary>
        /// Get Flow Control.
        /// </summary>
        public IIW k()
        {
            IIW result = gob;
            return result;
        }

        /// <summary>
        /// For unidirectional streams, this side can send only on streams it opened: type 2 when
        /// J.C() is true, type 3 when it is false. Only a stream whose send side has not finished
        /// qualifies.
        /// </summary>
        private bool IsSendable()
        {
            bool result;
            bool flag = !mFin;
            if (!flag)
            {
                result = false;
            }
            else
            {
                flag = m_type != 0 && !(m_type == 1);
                if (!flag)
                {
                    result = true;
                }
                else
                {
                    flag = !(m_type == 2);
                    if (!flag)
                    {
                        result = J.C();
                    }
                    else
                    {
                        flag = !(m_type == 3);
                        if (!flag)
                        {
                            result = !J.C();
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors IsSendable without the fin test: bidirectional streams always qualify, type 2
        /// when J.C() is false, and type 3 when it is true.
        /// </summary>
        private bool IsReceivable()
        {
            bool result;
            bool flag = m_type != 0 && !(m_type == 1);
            if (!flag)
            {
                result = true;
            }
            else
            {
                flag = !(m_type == 2);
                if (!flag)
                {
                    result = !J.C();
                }
                else
                {
                    flag = !(m_type == 3);
                    if (!flag)
                    {
                        result = J.C();
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rejects writes after x or h, and on unidirectional streams of the other direction; types
        /// 0 and 1 get no direction check.
        /// </summary>
        private void CheckWritable()
        {
            bool flag = mClosed;
            if (flag)
            {
                throw new IUF(1003, "Cannot write to a closed stream");
            }

            flag = mStopSending;
            if (flag)
            {
                throw new IUF(1003, "Cannot write to a stop sending stream");
            }

            switch (m_type)
            {
                case 2:
                    flag = J.C();
                    if (!flag)
                    {
                        throw new IUF(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
                    }

                    break;
                case 3:
                    flag = J.C();
                    if (flag)
                    {
                        throw new IUF(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
                    }

                    break;
            }
        }

        /// <summary>
        /// Gets the free capacity of the data stream.
        /// </summary>
        public long e()
        {
            long num = gob.MqN();
            int num2 = T();
            // Example: MqN 50000, J.vj() 30000, T() 10000 and mPendingData 1040000 give min(30000
            // - 10000, 1048576 - 1040000) = 8576.
            int num3 = 1048576 - mPendingData;
            long num4 = J.vj();
            num4 = Math.Min(num, num4);
            num4 -= num2;
            num4 = Math.Min(num4, num3);
            // Clamped at 0, so o never gets a negative count to take.
            long result = Math.Max(num4, 0L);
            return result;
        }

        /// <summary>
        /// Leaves J and gob null; e(), o and B call into them.
        /// </summary>
        public IIA()
        {
            m_id = 0;
            m_type = 0;
            mClosed = false;
            mReadFilled = 0;
            mShouldSend = false;
            mInterrupted = false;
            mReadBuffer = new IKB();
            mPendingReadFrames = new CLQ();
            mPendingWriteFrames = new Hashtable();
            mPendingData = 0;
            mOffset = 0L;
            mStopSending = false;
            mFin = false;
            mReceive = new IKO();
            mFlowReset = false;
            mReceivedFin = false;
            mErrorCode = 0L;
            gob = null;
            J = null;
        }

        /// <summary>
        /// Get stream id.
        /// </summary>
        public long L()
        {
            long n = m_id;
            return n;
        }

        /// <summary>
        /// Get stream type.
        /// </summary>
        public int v()
        {
            int d = m_type;
            return d;
        }

        /// <summary>
        /// Returns number of bytes taken by the last write.
        /// </summary>
        public int m()
        {
            int f = mReadFilled;
            return f;
        }

        /// <summary>
        /// Check if stream is closed.
        /// </summary>
        public bool z()
        {
            bool w = mClosed;
            return w;
        }

        /// <summary>
        /// Check if should send is available.
        /// </summary>
        public bool iA()
        {
            bool i;
            // Needs both J.vl() and free room from e().
            bool flag = J.vl();
            if (!flag)
            {
                i = false;
            }
            else
            {
                i = e() > 0;
            }

            return i;
        }

        /// <summary>
        /// Check if should send.
        /// </summary>
        public bool iT()
        {
            bool i = mShouldSend;
            return i;
        }

        /// <summary>
        /// Check if there is unacknowledged data.
        /// </summary>
        public bool ig()
        {
            // Also counts buffered bytes that were never sent, not only frames awaiting
            // acknowledgment.
            bool q = mPendingData > 0;
            return q;
        }

        /// <summary>
        /// Get the flag of the last received stream frame.
        /// </summary>
        public bool ik()
        {
            bool q = mReceivedFin;
            return q;
        }
    }
}
