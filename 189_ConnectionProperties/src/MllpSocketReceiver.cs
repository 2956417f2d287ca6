/*
 * Receives framed messages over a socket and routes each payload to an output stream, a file or an
 * in-memory buffer. Every chunk goes through ReceiveData, which holds a monitor while ProcessData
 * runs a four-state parser. State 0 looks for the start byte, 1 tells a four-byte ACK or NAK frame
 * from a data message, 2 copies payload up to the end byte, and 3 checks the EOL byte and, when
 * server.m() is true, replies with an ACK or NAK frame. Framing bytes, logging and callbacks all
 * come from the owning NLO server. parseState, pendingBytes and bytesReceived persist between
 * calls, so a message may span many chunks.
 */
namespace ConnectionProperties
{
    using System;

    internal sealed class MllpSocketReceiver : OftpSessionBase
    {
        private string outputFileName = "";
        private ByteStream outputStream = null;
        private FileContent outputData = new FileContent();
        private NLO server = null;
        private ByteStream fileStream = null;
        /// <summary>
        /// -1 means no deadline is armed; ProcessData sets it back to -1 whenever a call ends in
        /// state 0.
        /// </summary>
        private long timeoutDeadline = -1L;
        /// <summary>
        /// Payload bytes counted for the current message; -1 until a start byte resets it to 0.
        /// </summary>
        private long bytesReceived = -1L;
        private int parseState = 0;
        private string auxText = "";
        private ByteStream auxStream = null;
        private byte[] auxBuffer = EmptyBytes.f;
        private bool ackReceived = false;
        private bool nakReceived = false;
        /// <summary>
        /// Holds the tail of a chunk that had fewer than four bytes from the start byte on, until
        /// enough arrive to compare against a four-byte frame.
        /// </summary>
        private FileContent pendingBytes = new FileContent();

        internal MllpSocketReceiver(NLO owner, System.Net.Sockets.Socket socket, object context, string name) : base(owner, socket, context, name)
        {
            this.server = owner;
        }

        /// <summary>
        /// The monitor on dxr is entered with the lockTaken overload and released in finally only
        /// if it was taken, so chunks are parsed one at a time. Base handling runs first. The
        /// timeout is re-armed from server.Q() on every chunk when that value is positive, and any
        /// exception from parsing goes to Tn instead of escaping.
        /// </summary>
        public override void ReceiveData(byte[] data, bool last)
        {
            bool locked = false;
            object syncRoot = null;
            bool skip;
            try
            {
                System.Threading.Monitor.Enter(syncRoot = this.dxr, ref locked);
                base.ReceiveData(data, last);
                try
                {
                    skip = this.server.Q() <= 0;
                    if (!skip)
                    {
                        this.ArmTimeout((long)this.server.Q());
                    }

                    this.ProcessData(data);
                }
                catch (Exception ex)
                {
                    this.Tn(ex);
                }
            }
            finally
            {
                skip = !locked;
                if (!skip)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }

        private void ProcessData(byte[] data)
        {
            this.server.m(this.D(), "Receiving " + data.Length + " bytes of data.");
            int position = 0;
            bool flag;
            while (position < data.Length)
            {
                int index;
                byte[] ignored;
                int count;
                switch (this.parseState)
                {
                    case 0:
                        index = this.IndexOf(data, this.server.u(), position);
                        flag = index == position;
                        // Bytes before the start byte are logged as hex and dropped. When no start
                        // byte appears in the rest of the chunk, the method returns with the state
                        // still 0.
                        if (!flag)
                        {
                            ignored = index < 0 ? StringUtil.V(data, position, data.Length - position) : StringUtil.V(data, position, index - position);
                            this.server.D(this.D(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.kQ(ignored) + ").");
                            this.server.i(this.D(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.kQ(ignored) + ").");
                            flag = index >= 0;
                            if (!flag)
                            {
                                return;
                            }
                        }

                        this.server.m(this.D(), "Received a start block character.");
                        this.bytesReceived = 0L;
                        this.outputData.o();
                        this.pendingBytes.o();
                        // Position is set to the start byte, not past it, so state 1 sees that
                        // byte as the first of the four it compares.
                        position = index;
                        this.parseState = 1;

                        break;
                    case 1:
                        // Needs four bytes counted from the start byte. Example: 2 bytes buffered
                        // plus a 3-byte chunk give 5, so buffer and chunk are joined into one
                        // array and parsing restarts at 0. With only 3 in total, everything is
                        // buffered and the loop ends.
                        flag = this.pendingBytes.D() + data.Length - position >= 4;
                        if (!flag)
                        {
                            this.pendingBytes.Q(StringUtil.V(data, position, data.Length - position));
                            position = data.Length;
                        }
                        else
                        {
                            flag = this.pendingBytes.D() <= 0;
                            if (!flag)
                            {
                                this.pendingBytes.Q(StringUtil.V(data, position, data.Length - position));
                                data = this.pendingBytes.w();
                                this.pendingBytes.o();
                                position = 0;
                            }

                            byte[] frame = StringUtil.V(data, position, 4);
                            // A frame equal to the ACK frame, or below the NAK frame, sets the
                            // matching flag and calls server.G with true or false. It then skips
                            // all four bytes and goes back to state 0 without touching the
                            // outputs.
                            flag = !StringUtil.sF(frame, this.BuildAckFrame());
                            if (!flag)
                            {
                                this.ackReceived = true;
                                this.parseState = 0;
                                this.server.G(this.D(), true);
                                position += 4;
                            }
                            else
                            {
                                flag = !StringUtil.sF(frame, this.BuildNakFrame());
                                if (!flag)
                                {
                                    this.nakReceived = true;
                                    this.parseState = 0;
                                    this.server.G(this.D(), false);
                                    position += 4;
                                }
                                else
                                {
                                    // Anything else is a data message. server.p is called, and a
                                    // FileOutputStream is opened only when no output stream is set
                                    // and a file name is configured. Only the start byte is
                                    // skipped, so state 2 begins at the first payload byte.
                                    this.server.p(this.D());
                                    flag = this.GetOutputStream() != null || this.GetOutputFileName().Length <= 0;
                                    if (!flag)
                                    {
                                        this.fileStream = new FileOutputStream(this.GetOutputFileName());
                                    }

                                    position++;
                                    this.parseState = 2;
                                }
                            }
                        }

                        break;
                    case 2:
                        // The chunk runs up to, but not including, the end byte, or to the end of
                        // the data when none has arrived. Example: payload from position 1 with
                        // the end byte at 6 gives count 5, writes 5 bytes with complete true, and
                        // moves position to 7.
                        index = this.IndexOf(data, this.server.j(), position);
                        count = index < 0 ? data.Length - position : index - position;
                        byte[] chunk = StringUtil.V(data, position, count);
                        this.bytesReceived += count;
                        this.server.m(this.D(), "Received " + count + " bytes of data.");
                        this.server.G(this.D(), this.bytesReceived, chunk);
                        this.WriteReceivedData(chunk, index >= 0);
                        flag = index < 0;
                        if (!flag)
                        {
                            this.server.m(this.D(), "Received an end block character.");
                            this.parseState = 3;
                        }

                        position = index >= 0 ? index + 1 : data.Length;

                        break;
                    case 3:
                        bool[] accepted = new bool[1];
                        accepted[0] = true;
                        // If the end byte was the last byte of the previous chunk, this reads the
                        // first byte of the next one. A missing EOL replaces accepted with a fresh
                        // array whose element is false and leaves position unmoved, so that byte
                        // is scanned again in state 0.
                        flag = data[position] == this.server.e();
                        if (!flag)
                        {
                            this.server.D(this.D(), 671, "An EOL character was not received immediately after the end block character.");
                            this.server.i(this.D(), "An EOL character was not received immediately after the end block character.");
                            accepted = new bool[1];
                        }
                        else
                        {
                            this.server.m(this.D(), "Received an EOL character.");
                            position++;
                        }

                        this.server.r(this.D());
                        // server.D receives the array and can change accepted[0]; its value after
                        // the call chooses between the ACK and NAK reply.
                        flag = !this.server.m();
                        if (!flag)
                        {
                            this.server.D(this.D(), accepted);
                            flag = !accepted[0];
                            if (!flag)
                            {
                                this.server.i(this.D(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                this.nM(this.BuildAckFrame());
                            }
                            else
                            {
                                this.server.i(this.D(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                this.nM(this.BuildNakFrame());
                            }
                        }

                        this.server.i(this.D(), "Received data successfully.");
                        this.parseState = 0;

                        break;
                }
            }

            // A call that ends mid-message keeps the deadline armed; only ending in state 0 clears
            // it.
            flag = this.parseState != 0;
            if (!flag)
            {
                this.timeoutDeadline = -1L;
            }
        }

        /// <summary>
        /// Writes to the output stream when one is set, otherwise to outputData while no file is
        /// open, otherwise to the file. A write failure closes the file quietly, drops the
        /// reference and rethrows the write error. On the chunk with complete true, the file is
        /// closed and dropped, and a close failure is rethrown.
        /// </summary>
        private void WriteReceivedData(byte[] data, bool complete)
        {
            System.Exception error;
            bool skip = this.GetOutputStream() == null;
            if (!skip)
            {
                this.server.i(this.D(), "Writing received data to the output stream.");
                this.GetOutputStream().hY(data);
            }
            else
            {
                skip = this.fileStream != null;
                if (!skip)
                {
                    this.server.i(this.D(), "Writing received data to OutputData.");
                    this.outputData.Q(data);
                }
                else
                {
                    try
                    {
                        this.server.i(this.D(), "Writing received data to the output file \"" + this.GetOutputFileName() + "\").");
                        this.fileStream.hY(data);
                    }
                    catch (Exception writeError)
                    {
                        error = writeError;
                        try
                        {
                            this.fileStream.ZL();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            this.fileStream = null;
                        }

                        throw error;
                    }
                    finally
                    {
                        skip = !complete || this.fileStream == null;
                        if (!skip)
                        {
                            try
                            {
                                this.fileStream.ZL();
                            }
                            catch (Exception closeError)
                            {
                                error = closeError;
                                throw error;
                            }
                            finally
                            {
                                this.fileStream = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves pendingBytes, outputData and any open file stream untouched.
        /// </summary>
        public void ResetParseState()
        {
            this.timeoutDeadline = -1L;
            this.bytesReceived = -1L;
            this.parseState = 0;
        }

        /// <summary>
        /// Only a disconnect in the middle of a message with an open file reports code 672 and
        /// closes the file, ignoring close errors.
        /// </summary>
        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            bool skip = this.parseState == 0;
            if (!skip)
            {
                skip = this.fileStream == null;
                if (!skip)
                {
                    this.server.D(this.D(), 672, "A network interruption forced the closure of the file stream.");
                    try
                    {
                        this.fileStream.ZL();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.fileStream = null;
                    }
                }
            }
        }

        public string GetOutputFileName()
        {
            string result = this.outputFileName;
            return result;
        }

        public ByteStream GetOutputStream()
        {
            ByteStream result = this.outputStream;
            return result;
        }

        public long GetTimeoutDeadline()
        {
            long result = this.timeoutDeadline;
            return result;
        }

        /// <summary>
        /// Seconds are multiplied by 1000 and added to ArrayUtil.a(); 30 seconds adds 30000.
        /// </summary>
        public void ArmTimeout(long seconds)
        {
            this.timeoutDeadline = ArrayUtil.a() + seconds * 1000L;
        }

        /// <summary>
        /// Scans linearly from start; a null or empty array, or a start at or past the end, gives
        /// -1.
        /// </summary>
        private int IndexOf(byte[] data, byte value, int start)
        {
            int result;
            bool empty = data == null || data.Length == 0 || start >= data.Length;
            if (!empty)
            {
                int index = start;
                while (index < data.Length)
                {
                    bool found = data[index] == value;
                    if (!found)
                    {
                        index++;
                    }
                    else
                    {
                        result = index;
                        return result;
                    }
                }

                result = -1;
            }
            else
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Builds the four-byte frame from the start-search byte, server.o(), the end-search byte
        /// and the byte that state 3 compares as EOL. BuildNakFrame differs only in the second
        /// byte, server.k().
        /// </summary>
        private byte[] BuildAckFrame()
        {
            byte[] result;
            result = new byte[] { this.server.u(), this.server.o(), this.server.j(), this.server.e() };
            return result;
        }

        private byte[] BuildNakFrame()
        {
            byte[] result;
            result = new byte[] { this.server.u(), this.server.k(), this.server.j(), this.server.e() };
            return result;
        }
    }
}
