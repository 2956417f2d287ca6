/*
 * Tracks byte counters and limits for one flow-control scope, with a send side and a receive side
 * that use separate fields. On the send side, OnBytesSent advances the sent offset and
 * UpdateSendWindow raises the peer's limit. GetAvailableSendCredit gives the gap between the two,
 * and TryMarkBlocked reports each new limit at which sending stalled exactly once. On the receive
 * side, OnBytesConsumed advances the read offset and ShouldSendWindowUpdate says when a quarter or
 * less of the step is left. GetWindowUpdate then auto-tunes the step from the read rate and the
 * connection's RTT estimate before moving the limit.
 */
namespace QueryRewriting
{
/// <summary>
/// This class implements QUIC flow control technique
/// </summary>
/// <p>One instance of this class can only control flow of one stream</p>
/// <p>Each endpoint maintains two values for each stream: SEND_WINDOW and RECEIVE_WINDOW</p>
/// <p>Each endpoint also maintains a value for the connection: SEND_WINDOW and RECEIVE_WINDOW</p>
/// <p>Where send_window is the maximum number of bytes the endpoint can send</p>
/// <p>receive_window is the maximum number of bytes the endpoint will allow the peer to send</p>
/// <p>At the start of a connection, both endpoints initialize their own receive window with a local
/// value, and assume the same initial receive window for this peer</p>
/// <p>Each endpoints also tells its peer how many bytes of data it has sent on
/// a given stream by sending STREAM_DATA_BLOCKED frame(s)</p>
/// <p>It also tells its peer the maximum amount of data that can be sent on a stream using MAX_STREAM_DATA frame(s)</p>
    internal class FlowController
    {
        /// <summary>
        /// Grows through OnBytesSent with no cap, so it can pass SendWindow2, which
        /// GetAvailableSendCredit turns into zero credit.
        /// </summary>
        protected internal long BytesSent2 = 0; // Bytes Sent = offset of the byte end in the stream

        protected internal long SendWindow2 = 0; // Data that may be sent on a stream (maximum offset allowed by the peer)

        /// <summary>
        /// Equals the SendWindow2 value at which TryMarkBlocked last returned true, and is 0 before
        /// that.
        /// </summary>
        protected internal long BlockedOffset2 = 0; // If blocked because of FC, at what offset?

        protected internal long BytesRead2 = 0; // Bytes read/consumed by the client = offset till which bytes have been read

        protected internal long WindowCheckpoint = 0;

        protected internal long ReceiveWindow2 = 0; // Maximum offset the peer may send up to

        /// <summary>
        /// Step added to BytesRead2 to form the next ReceiveWindow2. AutoTuneWindow may double it,
        /// up to MaxReceiveWindow.
        /// </summary>
        protected internal long ReceiveWindowSize2 = 0;

        protected internal long MaxReceiveWindow = 0;

        /// <summary>
        /// Value of ArrayCopier.r() at the last RecordUpdate. AutoTuneWindow compares the elapsed
        /// amount against the RTT.
        /// </summary>
        protected internal long LastUpdateTime = 0;

        /// <summary>
        /// BytesRead2 at the last RecordUpdate, so AutoTuneWindow measures only the reads since
        /// then.
        /// </summary>
        protected internal long BytesReadAtUpdate = 0;

        protected internal QuicConnection Connection = null; // Flow Control is associated with a Quic Session

        protected internal RttEstimator Estimator = null;

        /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="session">The quic session</param>
        public FlowController(QuicConnection session)
        {
            this.Connection = session;
            // session must not be null, since GetRttEstimator is called on it at once. The
            // estimator is fetched only here and reused by every AutoTuneWindow call.
            this.Estimator = this.Connection.GetRttEstimator();
        }

        /// <summary>
        /// Returns the byte offset where the sender got blocked because of flow control
    /// </summary>
    /// <returns></returns>
        public long GetBlockedOffset()
        {
            return this.BlockedOffset2;
        }

        /// <summary>
        /// Returns true if the sender has no space left in the send window
    /// at a new offset, and records that offset as the blocked offset
    /// </summary>
    /// <returns>true if the sender became blocked at a new offset</returns>
        public bool TryMarkBlocked()
        {
            // Returns false while credit remains and also when this limit was already reported.
            // Example: sent 500, window 500, blocked 0 → true, and blocked becomes 500. A second
            // call returns false until UpdateSendWindow raises the window and that credit is used
            // up.
            if ((this.GetAvailableSendCredit() > 0)
                    || (this.SendWindow2 == this.BlockedOffset2))
            {
                return false;
            }

            // Move on now
            this.BlockedOffset2 = this.SendWindow2;
            return true;
        }

        /// <summary>
        /// Called to find out how many more bytes can be sent on the stream.
    /// The previous call should have return 0 otherwise it will lead to data corruption
    /// </summary>
    /// <returns>the number of bytes that may be sent on this stream</returns>
        public virtual long GetAvailableSendCredit()
        {
            // Overshoot gives 0 rather than a negative value. Sent 1200 with window 1000 → 0; sent
            // 400 with window 1000 → 600.
            if (this.BytesSent2 > this.SendWindow2)
            {
                return 0;
            }
            else
            {
                return (this.SendWindow2 - this.BytesSent2);
            }
        }

        /// <summary>
        /// Called to update the send window. Calling this usually indicates
    /// that the previous write attempt to attempt to stream send data from
    /// the intended buffer has failed. It could also indicate that the
    /// receiver has sent STREAM_DATA_BLOCKED signal. This function should
    /// be called only if GetAvailableSendCredit() returns 0 and read count is non-0 for a given
    /// attempt to send data.
    /// </summary>
    /// <param name="length"></param>
        public void UpdateSendWindow(long length)
        {
            // Only a larger limit is kept, so a smaller or repeated value cannot shrink the
            // window.
            if ((length > this.SendWindow2))
            {
                this.SendWindow2 = length;
                this.LogFlowControl("On update send window");
            }
        }

        /// <summary>
    /// Called to update how many bytes were actually sent during the previous
    /// write attempt
    /// </summary>
    /// <param name="length"></param>
        public virtual void OnBytesSent(long length)
        {
            // Nothing here compares against SendWindow2. The limit is applied only through
            // GetAvailableSendCredit.
            this.BytesSent2 += length;
        }

        /// <summary>
    /// Called to update how many bytes were read by the consuming leg of
    /// the intermediary
    /// </summary>
    /// <param name="length">the data read</param>
        public virtual void OnBytesConsumed(long length)
        {
            // On the first consumption RecordUpdate sets the baseline before the add, so
            // BytesReadAtUpdate stays 0 and this read counts toward the first tuning interval. A
            // zero-length first call leaves BytesRead2 at 0, so the baseline is set again next
            // time.
            if (this.BytesRead2 == 0)
            {
                // First update so far
                this.RecordUpdate(ArrayCopier.r());
            }
            this.BytesRead2 += length;
        }

        /// <summary>
    /// returns new receive window if sufficient data has been read to allow
    /// the sending leg of the intermediary to send more; otherwise 0 is
    /// the return value
    /// </summary>
    /// <returns></returns>
        public virtual long GetWindowUpdate()
        {
            // 0 means no update. ReceiveWindow2 moves only when the threshold test passes.
            if (!this.ShouldSendWindowUpdate())
            {
                return 0;
            }
            // Tuning runs before the new limit is computed, so a doubled step already applies to
            // this update. With 800 bytes read and step 1000, the limit becomes 1800, or 2800 if
            // the step was doubled.
            this.AutoTuneWindow();
            this.ReceiveWindow2 = this.BytesRead2 + this.ReceiveWindowSize2;
            return this.ReceiveWindow2;
        }

        /// <summary>
        /// Returns true is the client has consumed sufficient data for the
    /// receive buffer to update
    /// </summary>
    /// <returns>true if the response is required</returns>
        public virtual bool ShouldSendWindowUpdate()
        {
            long remaining = this.ReceiveWindow2 - this.BytesRead2;
            // Due when a quarter of the step or less remains. With limit 1800, step 1000 and 1560
            // read, 240 ≤ 250 → true. Remaining can go negative after an overrun, which also
            // counts as due.
            bool needsUpdate = ((double)remaining <= ((this.ReceiveWindowSize2) * 0.25));
            return needsUpdate;
        }

        /// <summary>
    /// Updates the receive window size based on the rate of data consumption
    /// </summary>
        protected internal void AutoTuneWindow()
        {
            long totalRead = (this.BytesRead2 - this.BytesReadAtUpdate);
            // No change unless more than half a step was read since the baseline. The baseline is
            // also left as it is in that case.
            if ((totalRead <= (this.ReceiveWindowSize2 / 2)))
            {
                return;
            }

            // A zero RTT gives no yardstick, so both growth and the baseline reset are skipped.
            int rtt = this.Estimator.W();
            if ((rtt == 0))
            {
                // need some baseline value such as ping roundtrip to be available
                return;
            }

            float fcFactor = ((float)totalRead / (float)this.ReceiveWindowSize2);
            long now = ArrayCopier.r();
            // Doubles when reading fcFactor steps took less than 4 × fcFactor × RTT. With step
            // 1000, 800 read (factor 0.8) and RTT 50, the bound is 160: 100 elapsed doubles to
            // 2000 (capped by MaxReceiveWindow), and 200 elapsed leaves it.
            if (((now - this.LastUpdateTime) < (4.0f * fcFactor * rtt)))
            {
                this.ReceiveWindowSize2 = System.Math.Min((2 * this.ReceiveWindowSize2), this.MaxReceiveWindow); // double
            }
            // The baseline is reset whether or not the step grew, so the next check measures a
            // fresh interval.
            this.RecordUpdate(now);
        }

        /// <summary>
        /// Tracks the number of bytes consumed by the client
    /// </summary>
    /// <param name="fcLastUpdate"></param>
        protected internal void RecordUpdate(long fcLastUpdate)
        {
            this.LastUpdateTime = fcLastUpdate;
            // Time and read offset are stored together so the next tuning measures both from the
            // same point.
            this.BytesReadAtUpdate = this.BytesRead2;
        }

        /// <summary>
        /// Used for debugging purposes
    /// </summary>
    /// <param name="message"></param>
        public void LogFlowControl(string message)
        {
            // The message and the ToString snapshot are built only when ShouldLogFlow returns
            // true.
            if (this.Connection.ShouldLogFlow())
            {
                this.Connection.LogDebug("[FLOW CONTROL] " + message + ", " + this.ToString());
            }
        }

        /// <summary>
        /// Used for debugging purposes
    /// </summary>
    /// <returns></returns>
        public override string ToString()
        {
            return "BytesSent(" + this.BytesSent2 +
                    "), SendWindow(" + this.SendWindow2 +
                    "), BlockedOffset(" + this.BlockedOffset2 +
                    "), BytesRead(" + this.BytesRead2 +
                    "), ReceiveWindow(" + this.ReceiveWindow2 +
                    "), ReceiveWindowSize(" + this.ReceiveWindowSize2 + ")";
        }
    } // end of class FlowController

}
