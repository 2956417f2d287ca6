/*
 * Connection-wide flow control built on FlowController. The constructor seeds the receive limit
 * and its step size from one value and stores a ceiling for later growth. OnBytesConsumed asks the
 * connection for a window update as soon as the shared threshold test passes. SetReceiveWindowSize
 * lets the step size grow from outside, but never shrink or pass the ceiling.
 */
namespace QueryRewriting
{
  using System;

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
    internal sealed class ConnectionFlowController : FlowController
  {
    /// <summary>
        /// Constructor
    /// </summary>
    /// <param name="session">the quic session</param>
    /// <param name="recv_window">the initial receive and send window</param>
    /// <param name="max_wndw_size"></param>
        public ConnectionFlowController(QuicConnection session, long recv_window, long max_wndw_size) : base(session)
        {
            // The limit and the step start equal, so with recv_window 1000 the first update is due
            // once 750 bytes have been read (250 left ≤ a quarter of 1000).
            this.ReceiveWindow2 = recv_window;
            this.ReceiveWindowSize2 = recv_window;
            // This ceiling bounds both the doubling in AutoTuneWindow and SetReceiveWindowSize
            // below.
            this.MaxReceiveWindow = max_wndw_size;
        }

    /// <summary>
        /// Called to update how many bytes were read by the consuming leg of
    /// the intermediary
    /// </summary>
    /// <param name="length">the data read</param>
        public override void OnBytesConsumed(long length)
        {
            // The base call runs first so the threshold test sees a read count that includes this
            // chunk, and on the first call it also sets the auto-tune baseline.
            base.OnBytesConsumed(length);
            if (this.ShouldSendWindowUpdate())
            {
                // ShouldSendWindowUpdate changes no state. The limit itself moves only when
                // GetWindowUpdate runs.
                this.LogFlowControl("On should update receive window");
                this.Connection.SendWindowUpdate(false, -1);
            }
        }

        /// <summary>
        /// returns new receive window if sufficient data has been read to allow
    /// the sending leg of the intermediary to send more; otherwise 0 is
    /// the return value
    /// </summary>
    /// <returns></returns>
        public override long GetWindowUpdate()
        {
            // Keeps the base behaviour unchanged: 0 when no update is due, otherwise the new
            // receive limit after auto-tuning.
            long curReceiveWindow = base.GetWindowUpdate();
            return curReceiveWindow;
        }

        /// <summary>
        /// Called to update the receive window based received details
    /// from the Packet Blocked frame
    /// </summary>
    /// <param name="length"></param>
        public void SetReceiveWindowSize(long length)
        {
            // Only growth is accepted, clamped to MaxReceiveWindow. With size 1000 and max 4000, a
            // length of 6000 gives 4000 and a length of 800 is ignored. RecordUpdate then restarts
            // the auto-tune interval from the current read count.
            if ((length > this.ReceiveWindowSize2))
            {
                this.ReceiveWindowSize2 = System.Math.Min(length, this.MaxReceiveWindow);
                this.RecordUpdate(ArrayCopier.r());
            }
        }

        /// <summary>
        /// Used for debugging purposes
    /// </summary>
    /// <returns></returns>
        public override string ToString()
        {
            return "Connection " + base.ToString();
        }
  } // end of class ConnectionFlowController

}
