/*
 * Receives framed messages over a connection, with configurable framing bytes, timeout and log
 * level, and reports progress to an owner of type NPy. ReceiveData arms the timeout when one is
 * set and hands each chunk to ProcessData. Its four-state parser finds the start byte, tells a
 * four-byte ACK or NAK frame from a data message, copies payload up to the end byte, then checks
 * the EOL byte and, with mllpVersion 2, answers with an ACK or NAK frame. WriteReceivedData sends
 * the payload to an output stream, a file or an in-memory buffer. OnReceiveTimeout and
 * OnDisconnected drop a half-received message, and Reset restores every setting to its default.
 */
namespace ConnectionProperties
{
    using System;
    using System.Threading;

    internal sealed class MllpStreamReceiver : FtpStateBase
    {
        private string outputFileName = "";
        private ByteStream outputStream = null;
        private FileContent outputData = new FileContent();
        private ByteStream fileStream = null;
        private FileContent pendingBytes = new FileContent();
        private string auxText = "";
        private ByteStream auxStream = null;
        private byte[] auxBuffer = EmptyBytes.f;
        /// <summary>
        /// Reset assigns 2 again; state 3 sends a commit reply only when this is 2.
        /// </summary>
        private int mllpVersion = 2;
        /// <summary>
        /// Each framing byte default (11, 28, 13, 6, 21) has a matching hex text field below.
        /// ApplySetting updates each pair together, and Reset restores both.
        /// </summary>
        private byte startBlockChar = 11;
        private byte endBlockChar = 28;
        private byte eolChar = 13;
        private byte ackChar = 6;
        private byte nakChar = 21;
        private bool ackReceived = false;
        private bool nakReceived = false;
        private int parseState = 0;
        /// <summary>
        /// Payload byte count of the current message; -1 until a start byte resets it to 0.
        /// </summary>
        private int bytesReceived = -1;
        private long timeoutDeadline = -1L;
        /// <summary>
        /// In seconds; 0 or less leaves the timeout unarmed in ReceiveData.
        /// </summary>
        private int receiveTimeout = 0;
        /// <summary>
        /// Log drops messages whose level is above this value: 1 passes INFO only, and 2 also
        /// passes VERBOSE.
        /// </summary>
        private int logLevel = 1;
        private string startBlockCharText = "0x0B";
        private string endBlockCharText = "0x1C";
        private string eolCharText = "0x0D";
        private string ackCharText = "0x06";
        private string nakCharText = "0x15";
        /// <summary>
        /// Null when the owner is not an NPy; in that case every notification and event forward
        /// does nothing.
        /// </summary>
        private NPy listener = null;

        public MllpStreamReceiver(object owner, object context) : base(owner, context)
        {
            bool skip = !(owner is NPy);
            if (!skip)
            {
                this.listener = (NPy)owner;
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
        /// Converts seconds to milliseconds and adds them to ArrayUtil.a(); 15 gives a deadline
        /// 15000 past that value.
        /// </summary>
        public void ArmTimeout(long seconds)
        {
            this.timeoutDeadline = ArrayUtil.a() + seconds * 1000L;
        }

        /// <summary>
        /// Every recognised name follows one pattern. When setting.l() is true, the current value
        /// is returned as text (the stored hex text for framing bytes). Otherwise the value from
        /// setting.a() is stored, masked to its low 8 bits for framing bytes so that 0x10B becomes
        /// 0x0B, and the text from setting.t() is kept alongside. Unknown names go to the base
        /// class, and a stored value returns an empty string.
        /// </summary>
        protected internal override string ApplySetting(ChannelRequest setting)
        {
            string result;
            bool skip;
            skip = !setting.u("StartBlockChar");
            if (!skip)
            {
                skip = !setting.l();
                if (!skip)
                {
                    result = this.startBlockCharText;
                    return result;
                }

                this.startBlockChar = (byte)(setting.a() & 255);
                this.startBlockCharText = setting.t();
            }
            else
            {
                skip = !setting.u("EndBlockChar");
                if (!skip)
                {
                    skip = !setting.l();
                    if (!skip)
                    {
                        result = this.endBlockCharText;
                        return result;
                    }

                    this.endBlockChar = (byte)(setting.a() & 255);
                    this.endBlockCharText = setting.t();
                }
                else
                {
                    skip = !setting.u("EOLChar");
                    if (!skip)
                    {
                        skip = !setting.l();
                        if (!skip)
                        {
                            result = this.eolCharText;
                            return result;
                        }

                        this.eolChar = (byte)(setting.a() & 255);
                        this.eolCharText = setting.t();
                    }
                    else
                    {
                        skip = !setting.u("ACKChar");
                        if (!skip)
                        {
                            skip = !setting.l();
                            if (!skip)
                            {
                                result = this.ackCharText;
                                return result;
                            }

                            this.ackChar = (byte)(setting.a() & 255);
                            this.ackCharText = setting.t();
                        }
                        else
                        {
                            skip = !setting.u("NAKChar");
                            if (!skip)
                            {
                                skip = !setting.l();
                                if (!skip)
                                {
                                    result = this.nakCharText;
                                    return result;
                                }

                                this.nakChar = (byte)(setting.a() & 255);
                                this.nakCharText = setting.t();
                            }
                            else
                            {
                                skip = !setting.u("ReceiveTimeout");
                                if (!skip)
                                {
                                    skip = !setting.l();
                                    if (!skip)
                                    {
                                        // ReceiveTimeout and LogLevel keep no text copy, so their
                                        // current value is formatted as a decimal string.
                                        result = "" + this.receiveTimeout;
                                        return result;
                                    }

                                    this.receiveTimeout = setting.a();
                                }
                                else
                                {
                                    skip = !setting.u("LogLevel");
                                    if (!skip)
                                    {
                                        skip = !setting.l();
                                        if (!skip)
                                        {
                                            result = "" + this.logLevel;
                                            return result;
                                        }

                                        this.logLevel = setting.a();
                                    }
                                    else
                                    {
                                        return base.ApplySetting(setting);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            result = "";
            return result;
        }

        /// <summary>
        /// Base state is reset first. The framing bytes and their texts go back to the field
        /// defaults, and a partly received message is abandoned by returning to state 0.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.auxStream = null;
            this.auxText = "";
            this.auxBuffer = null;
            this.mllpVersion = 2;
            this.startBlockChar = 11;
            this.endBlockChar = 28;
            this.eolChar = 13;
            this.ackChar = 6;
            this.nakChar = 21;
            this.ackReceived = false;
            this.nakReceived = false;
            this.startBlockCharText = "0x0B";
            this.endBlockCharText = "0x1C";
            this.eolCharText = "0x0D";
            this.ackCharText = "0x06";
            this.nakCharText = "0x15";
            this.outputStream = null;
            this.outputFileName = "";
            this.outputData.o();
            this.parseState = 0;
            this.bytesReceived = -1;
            this.receiveTimeout = 0;
            this.timeoutDeadline = -1L;
            this.logLevel = 1;
        }

        /// <summary>
        /// Acts only when a deadline is armed and ArrayUtil.a() has passed it. It then reports 671,
        /// returns to state 0 and closes any open file, ignoring close errors; pendingBytes is left
        /// as it is.
        /// </summary>
        internal override void OnReceiveTimeout(int code)
        {
            base.OnReceiveTimeout(code);
            bool skip = this.GetTimeoutDeadline() <= 0L || !(ArrayUtil.a() > this.GetTimeoutDeadline());
            if (!skip)
            {
                this.OnStatus(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
                this.parseState = 0;
                this.timeoutDeadline = -1L;
                if (this.fileStream != null)
                {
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

        /// <summary>
        /// Exceptions from arming the timeout or from parsing go to Tn rather than being thrown; no
        /// lock is taken here.
        /// </summary>
        public override void ReceiveData(byte[] data, bool last)
        {
            try
            {
                bool skip = this.receiveTimeout <= 0;
                if (!skip)
                {
                    this.ArmTimeout(this.receiveTimeout);
                }

                this.ProcessData(data);
            }
            catch (Exception ex)
            {
                this.Tn(ex);
            }
        }

        private void ProcessData(byte[] data)
        {
            this.LogVerbose("Receiving " + data.Length + " bytes of data.");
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
                        index = this.IndexOf(data, this.startBlockChar, position);
                        // When the start byte is not at position, the skipped bytes are reported
                        // as hex through status 671 and the INFO log. If no start byte is found,
                        // the deadline is cleared and the rest of the chunk is dropped.
                        flag = index == position;
                        if (!flag)
                        {
                            ignored = index < 0 ? StringUtil.V(data, position, data.Length - position) : StringUtil.V(data, position, index - position);
                            this.OnStatus(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.kQ(ignored) + ").");
                            this.LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringUtil.kQ(ignored) + ").");
                            flag = index >= 0;
                            if (!flag)
                            {
                                this.timeoutDeadline = -1L;
                                return;
                            }
                        }

                        this.LogVerbose("Received a start block character.");
                        this.bytesReceived = 0;
                        this.outputData.o();
                        this.pendingBytes.o();
                        // Position stays on the start byte, so state 1 compares the four bytes
                        // that begin with it.
                        position = index;
                        this.parseState = 1;

                        break;
                    case 1:
                        // Example: the start byte and one more byte end a chunk, so 2 bytes are
                        // buffered. A next chunk of 6 bytes gives 2 + 6 = 8, so the two are joined
                        // into one 8-byte array and parsing restarts at 0 on the start byte.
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

                            // The four bytes are compared with the ACK frame, then with the NAK
                            // frame. Either match notifies the listener with true or false, skips
                            // the whole frame and returns to state 0 without touching
                            // bytesReceived or the outputs.
                            byte[] frame = StringUtil.V(data, position, 4);
                            flag = !StringUtil.sF(frame, this.BuildAckFrame());
                            if (!flag)
                            {
                                this.ackReceived = true;
                                this.parseState = 0;
                                this.NotifyAcknowledgement(true);
                                position += 4;
                            }
                            else
                            {
                                flag = !StringUtil.sF(frame, this.BuildNakFrame());
                                if (!flag)
                                {
                                    this.nakReceived = true;
                                    this.parseState = 0;
                                    this.NotifyAcknowledgement(false);
                                    position += 4;
                                }
                                else
                                {
                                    // A data message: the listener gets the block-start event, and
                                    // a file is opened only if no output stream is set and a file
                                    // name is configured. Position then skips just the start byte.
                                    this.NotifyBlockStart();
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
                        // Example: position 1 with the end byte at 11 copies 10 bytes, adds 10 to
                        // bytesReceived, passes complete true and sets position to 12. Without an
                        // end byte, the rest of the chunk is copied and state 2 carries on into
                        // the next call.
                        index = this.IndexOf(data, this.endBlockChar, position);
                        count = index < 0 ? data.Length - position : index - position;
                        byte[] chunk = StringUtil.V(data, position, count);
                        this.bytesReceived += count;
                        this.LogVerbose("Received " + count + " bytes of data.");
                        this.NotifyData(this.bytesReceived, chunk);
                        this.WriteReceivedData(chunk, index >= 0);
                        flag = index < 0;
                        if (!flag)
                        {
                            this.LogVerbose("Received an end block character.");
                            this.parseState = 3;
                        }

                        position = index >= 0 ? index + 1 : data.Length;

                        break;
                    case 3:
                        bool[] accepted = new bool[1];
                        accepted[0] = true;
                        // The while condition keeps position in range. When the end byte was the
                        // last byte of a chunk, this check reads the first byte of the next one.
                        // On a missing EOL, accepted becomes a fresh array whose element starts
                        // false, and the byte is not consumed, so state 0 scans it again.
                        flag = data[position] == this.eolChar;
                        if (!flag)
                        {
                            this.OnStatus(671, "An EOL character was not received immediately after the end block character.");
                            this.LogInfo("An EOL character was not received immediately after the end block character.");
                            accepted = new bool[1];
                        }
                        else
                        {
                            this.LogVerbose("Received an EOL character.");
                            position++;
                        }

                        this.NotifyEndOfMessage();
                        flag = this.mllpVersion != 2;
                        if (!flag)
                        {
                            // The listener can change accepted[0]; its final value picks an ACK or
                            // NAK reply built from the current framing bytes.
                            this.NotifyCommitResult(accepted);
                            flag = !accepted[0];
                            if (!flag)
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                this.nM(new byte[] { this.startBlockChar, this.ackChar, this.endBlockChar, this.eolChar });
                            }
                            else
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                this.nM(new byte[] { this.startBlockChar, this.nakChar, this.endBlockChar, this.eolChar });
                            }
                        }

                        this.LogInfo("Received data successfully.");
                        this.parseState = 0;

                        break;
                }
            }

            // The deadline stays armed only while a message is still incomplete.
            flag = this.parseState != 0;
            if (!flag)
            {
                this.timeoutDeadline = -1L;
            }
        }

        /// <summary>
        /// Writes to the output stream if one is set, else to outputData while no file is open,
        /// else to the file. A write failure closes the file quietly, clears it and rethrows the
        /// write error. On the chunk with complete true, the file is closed and cleared; a close
        /// failure here is caught and not rethrown.
        /// </summary>
        private void WriteReceivedData(byte[] data, bool complete)
        {
            System.Exception error;
            bool skip = this.GetOutputStream() == null;
            if (!skip)
            {
                this.LogInfo("Writing received data to the output stream.");
                this.GetOutputStream().hY(data);
            }
            else
            {
                skip = this.fileStream != null;
                if (!skip)
                {
                    this.LogInfo("Writing received data to OutputData.");
                    this.outputData.Q(data);
                }
                else
                {
                    try
                    {
                        this.LogInfo("Writing received data to the output file \"" + this.GetOutputFileName() + "\".");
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

        public override void OnRemoteConnected(int code, string description)
        {
            this.LogInfo("Remote host connected.");
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.dg(code, description);
            }
        }

        /// <summary>
        /// Only direction, code and text are forwarded; extra is not passed on.
        /// </summary>
        public override void OnDataReported(string direction, int code, string text, string extra)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.LP(direction, code, text);
            }
        }

        /// <summary>
        /// Status does not go through logLevel, so codes 671 and 672 reach the listener whatever
        /// the log level.
        /// </summary>
        public override void OnStatus(int code, string description)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.dA(code, description);
            }
        }

        /// <summary>
        /// A disconnect in the middle of a message closes any open file and resets parseState to 0,
        /// so the next connection starts at a new message.
        /// </summary>
        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            this.LogInfo("Remote host disconnected.");
            bool skip = this.parseState == 0;
            if (!skip)
            {
                skip = this.fileStream == null;
                if (!skip)
                {
                    this.OnStatus(672, "A network interruption forced the closure of the file stream.");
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
                this.parseState = 0;
                this.timeoutDeadline = -1L;
            }

            // The listener hears of the disconnect only after any open file is closed and the
            // state is reset.
            skip = this.listener == null;
            if (!skip)
            {
                this.listener.dU(code, description);
            }
        }

        public override void OnLog(int level, string message, string logType)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.Ld(level, message, logType);
            }
        }

        /// <summary>
        /// Each Notify method forwards one parser event to the listener and does nothing when there
        /// is no listener.
        /// </summary>
        public void NotifyAcknowledgement(bool positive)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.YqU(positive);
            }
        }

        public void NotifyCommitResult(bool[] accepted)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.YqA(accepted);
            }
        }

        public void NotifyBlockStart()
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.YMq();
            }
        }

        public void NotifyData(long total, byte[] data)
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.dT(total, data);
            }
        }

        public void NotifyEndOfMessage()
        {
            bool skip = this.listener == null;
            if (!skip)
            {
                this.listener.YMx();
            }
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
        /// Built from the current settings, so a changed ACKChar or StartBlockChar changes what
        /// state 1 recognises. State 3 sends the same four-byte layout back as its commit reply.
        /// </summary>
        private byte[] BuildAckFrame()
        {
            byte[] result;
            result = new byte[] { this.startBlockChar, this.ackChar, this.endBlockChar, this.eolChar };
            return result;
        }

        private byte[] BuildNakFrame()
        {
            byte[] result;
            result = new byte[] { this.startBlockChar, this.nakChar, this.endBlockChar, this.eolChar };
            return result;
        }

        private void LogInfo(string message)
        {
            this.Log(1, message, "INFO");
        }

        private void LogVerbose(string message)
        {
            this.Log(2, message, "VERBOSE");
        }

        /// <summary>
        /// Example: with logLevel 1, LogInfo (level 1) reaches OnLog and LogVerbose (level 2) is
        /// dropped; setting LogLevel to 2 lets both through.
        /// </summary>
        private void Log(int level, string message, string logType)
        {
            bool enabled = level <= this.logLevel;
            if (!enabled)
            {
                return;
            }

            this.OnLog(level, message, logType);
        }
    }
}
