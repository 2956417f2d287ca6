/*
 * Reads framed messages from a byte stream one chunk at a time with a four-state machine kept in
 * state across calls. State 0 looks for the start block character, state 1 checks for a four-byte
 * ACK or NAK reply, state 2 passes body bytes on until the end block character, and state 3 checks
 * the trailing EOL and answers with its own ACK or NAK frame. Framing bytes, timeout and log level
 * are set through ReadSetting and put back by ResetState. Body bytes go to an output stream, a
 * file or outputData, and events reach an optional ReceiverListener taken from the owner. A
 * deadline restarted on each chunk lets CheckReceiveTimeout drop a stalled frame.
 */
using System;
using System.Net.Sockets;
using Compression;

namespace Compression
{
    internal sealed class MllpReceiver : TransportBase
    {
        private String outputFileName = "";
        private ByteStream outputStream = null;
        private ByteBuffer2 outputData = new ByteBuffer2();
        private ByteStream fileStream = null;
        /// <summary>
        /// Holds the start of a frame that arrived too short to compare with the four-byte ACK and
        /// NAK frames, so the comparison can finish when the next chunk arrives.
        /// </summary>
        private ByteBuffer2 pendingHeader = new ByteBuffer2();
        private String inputFileName = "";
        private ByteStream inputStream = null;
        private byte[] inputData = ByteDefaults.ekh;
        /// <summary>
        /// Checked in state 3 to decide whether a commit reply is sent; it is 2 at start and after
        /// ResetState.
        /// </summary>
        private int mllpVersion = 2;
        private byte startBlockChar = (byte)0x0B;
        private byte endBlockChar = (byte)0x1C;
        private byte eolChar = (byte)0x0D;
        private byte ackChar = (byte)0x06;
        private byte nakChar = (byte)0x15;
        private bool ackReceived = false;
        private bool nakReceived = false;
        /// <summary>
        /// The frame position (0 to 3) carried between OnDataReceived calls, because one frame can
        /// be split over any number of chunks.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Running body byte count for the current frame: -1 before any start block character and
        /// reset to 0 when one is seen.
        /// </summary>
        private int bytesReceived = -1;
        /// <summary>
        /// -1 means no timer is running; a positive value is compared against ArrayCopier.m() in
        /// CheckReceiveTimeout.
        /// </summary>
        private long receiveDeadline = -1L;
        private int receiveTimeout = 0;
        /// <summary>
        /// An event is passed on only when its level is at most logLevel; INFO is level 1 and
        /// VERBOSE is level 2.
        /// </summary>
        private int logLevel = 1;
        private string startBlockCharText = "0x0B";
        private string endBlockCharText = "0x1C";
        private string eolCharText = "0x0D";
        private string ackCharText = "0x06";
        private string nakCharText = "0x15";
        private ReceiverListener listener = null;

        /// <summary>
        /// The owner becomes the listener only if it implements ReceiverListener; otherwise every
        /// listener call below is skipped.
        /// </summary>
        public MllpReceiver(object owner, object context) : base(owner, context)
        {
            if (owner is ReceiverListener)
            {
                listener = (ReceiverListener)owner;
            }
        }

        public string GetOutputFileName()
        {
            String result = outputFileName;
            return result;
        }

        public ByteStream GetOutputStream()
        {
            ByteStream result = outputStream;
            return result;
        }

        public long GetReceiveDeadline()
        {
            long result = receiveDeadline;
            return result;
        }

		/// <summary>
		/// The deadline is ArrayCopier.m() plus seconds times 1000; e.g. a ReceiveTimeout of 30
		/// adds 30000.
		/// </summary>
		public void StartReceiveTimer(long seconds)
		{
			receiveDeadline = ArrayCopier.m() + (seconds * 1000);
		}

        /// <summary>
        /// For each known name, setting.X() being true returns the current value as text; otherwise
        /// the value is stored and an empty string is returned. Unknown names are handed to the
        /// base class.
        /// </summary>
        protected internal override string ReadSetting(ConfigReader setting)
        {
            if (setting.a("StartBlockChar"))
            {
                if (setting.X())
                {
                    return startBlockCharText;
                }

                // Only the low eight bits are kept, e.g. 0x10B stores 0x0B, while the text form is
                // stored separately just as setting.o() gives it.
                startBlockChar = (byte)(setting.e() & 0x0ff);
                startBlockCharText = setting.o();
            }
            else if (setting.a("EndBlockChar"))
            {
                if (setting.X())
                {
                    return endBlockCharText;
                }

                endBlockChar = (byte)(setting.e() & 0x0ff);
                endBlockCharText = setting.o();
            }
            else if (setting.a("EOLChar"))
            {
                if (setting.X())
                {
                    return eolCharText;
                }

                eolChar = (byte)(setting.e() & 0x0ff);
                eolCharText = setting.o();
            }
            else if (setting.a("ACKChar"))
            {
                if (setting.X())
                {
                    return ackCharText;
                }

                ackChar = (byte)(setting.e() & 0x0ff);
                ackCharText = setting.o();
            }
            else if (setting.a("NAKChar"))
            {
                if (setting.X())
                {
                    return nakCharText;
                }

                nakChar = (byte)(setting.e() & 0x0ff);
                nakCharText = setting.o();
            }
            else if (setting.a("ReceiveTimeout"))
            {
                if (setting.X())
                {
                    return receiveTimeout + "";
                }

                receiveTimeout = setting.e();
            }
            else if (setting.a("LogLevel"))
            {
                if (setting.X())
                {
                    return logLevel + "";
                }

                logLevel = setting.e();
            }
            else
            {
                return base.ReadSetting(setting);
            }

            return "";
        }

        /// <summary>
        /// Puts framing bytes, their text forms, timeout, log level, frame state, counter and
        /// deadline back to the field defaults and runs outputData.a(); fileStream and
        /// pendingHeader are left as they are.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            inputStream = null;
            inputFileName = "";
            inputData = null;
            mllpVersion = 2;
            startBlockChar = (byte)0x0B;
            endBlockChar = (byte)0x1C;
            eolChar = (byte)0x0D;
            ackChar = (byte)0x06;
            nakChar = (byte)0x15;
            ackReceived = false;
            nakReceived = false;
            startBlockCharText = "0x0B";
            endBlockCharText = "0x1C";
            eolCharText = "0x0D";
            ackCharText = "0x06";
            nakCharText = "0x15";
            outputStream = null;
            outputFileName = "";
            outputData.a();
            state = 0;
            bytesReceived = -1;
            receiveTimeout = 0;
            receiveDeadline = -1L;
            logLevel = 1;
        }

        internal override void CheckReceiveTimeout(int elapsed)
        {
            base.CheckReceiveTimeout(elapsed);
            // Acts only while a deadline is set and ArrayCopier.m() has passed it. The partial
            // frame is abandoned by returning to state 0, and any open file is closed with close
            // errors swallowed, so the next frame starts with no file.
            if (GetReceiveDeadline() > 0 && ArrayCopier.m() > GetReceiveDeadline())
            {
                NotifyMessage(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
                state = 0;
                receiveDeadline = -1L;
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.ZA();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        fileStream = null;
                    }
                }
            }
        }

        public override void OnDataReceived(byte[] data, bool isPartial)
        {
            try
            {
                // The timer restarts on every chunk, so the deadline measures the gap since the
                // latest data, not the age of the frame; ProcessData clears it once a frame ends.
                if (receiveTimeout > 0)
                {
                    this.StartReceiveTimer(receiveTimeout);
                }

                ProcessData(data);
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or writing go to SE instead of reaching the caller.
                this.SE(ex);
            }
        }

        private void ProcessData(byte[] data)
        {
            this.LogVerbose("Receiving " + data.Length + " bytes of data.");
            // Each case either moves offset forward or changes state, so the loop ends once every
            // byte of the chunk has been handled.
            for (int offset = 0; offset < data.Length;)
            {
                switch (state)
                {
                    case 0:
                        // Bytes before the start block character are reported with a hex dump and
                        // skipped. If there is no start block character at all, the rest of the
                        // chunk is skipped and the method returns with the timer cleared.
                        int index = IndexOf(data, startBlockChar, offset);
                        if (index != offset)
                        {
                            byte[] skipped = (index < 0) ? ArrayUtilities.Q(data, offset, data.Length - offset) : ArrayUtilities.Q(data, offset, index - offset);
                            NotifyMessage(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ArrayUtilities.ib(skipped) + ").");
                            this.LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ArrayUtilities.ib(skipped) + ").");
                            if (index < 0)
                            {
                                receiveDeadline = -1L;
                                return;
                            }
                        }

                        this.LogVerbose("Received a start block character.");
                        bytesReceived = 0;
                        outputData.a();
                        pendingHeader.a();
                        // offset stays on the start block character itself, because state 1
                        // compares the four bytes starting there with the ACK and NAK frames.
                        offset = index;
                        state = 1;
                        break;
                    case 1:
                        // When pendingHeader.f() plus the bytes left from offset is under 4, the
                        // rest goes to pendingHeader.e and the loop ends. E.g. with f() at 0, a
                        // chunk ending in the start block character and one more byte gives 0 + 2
                        // < 4 and waits for the next chunk.
                        if (pendingHeader.f() + data.Length - offset < 4)
                        {
                            pendingHeader.e(ArrayUtilities.Q(data, offset, data.Length - offset));
                            offset = data.Length;
                            break;
                        }

                        // When bytes are pending, the rest of this chunk joins them and data
                        // switches to pendingHeader.v(), so offsets from here on refer to that
                        // combined array starting at 0.
                        if (pendingHeader.f() > 0)
                        {
                            pendingHeader.e(ArrayUtilities.Q(data, offset, data.Length - offset));
                            data = pendingHeader.v();
                            pendingHeader.a();
                            offset = 0;
                        }

                        // Start block, ACK or NAK, end block and EOL together form a reply from
                        // the peer. It is consumed as a whole and reported through NotifyAck, and
                        // no body or file is started.
                        byte[] header = ArrayUtilities.Q(data, offset, 4);
                        if (ArrayUtilities.c(header, BuildAckMessage()))
                        {
                            ackReceived = true;
                            state = 0;
                            NotifyAck(true);
                            offset += 4;
                            break;
                        }

                        if (ArrayUtilities.c(header, this.BuildNakMessage()))
                        {
                            nakReceived = true;
                            state = 0;
                            NotifyAck(false);
                            offset += 4;
                            break;
                        }

                        // Any other frame carries data. A file is opened only when no output
                        // stream is set but a file name is, and offset then steps past the start
                        // block character into the body.
                        NotifyBlockStart();
                        if (GetOutputStream() == null && GetOutputFileName().Length > 0)
                        {
                            fileStream = new FileOutputStream(GetOutputFileName());
                        }

                        offset++;
                        state = 2;
                        break;
                    case 2:
                        // E.g. with data length 10, offset 3 and the end block at 7, count is 4,
                        // offset becomes 8 and state becomes 3. With no end block, count is 7,
                        // offset becomes 10 and state stays 2.
                        index = IndexOf(data, endBlockChar, offset);
                        int count = (index < 0) ? data.Length - offset : index - offset;
                        byte[] block = ArrayUtilities.Q(data, offset, count);
                        bytesReceived = bytesReceived + count;
                        this.LogVerbose("Received " + count + " bytes of data.");
                        NotifyBlockData((long)bytesReceived, block);
                        // The flag is true only for the chunk that holds the end block character,
                        // which is when WriteReceivedData closes the file.
                        WriteReceivedData(block, index >= 0);
                        if (index >= 0)
                        {
                            this.LogVerbose("Received an end block character.");
                            state = 3;
                        }

                        offset = (index >= 0) ? index + 1 : data.Length;
                        break;
                    case 3:
                        // commit is a one-element array, so the listener reached through
                        // NotifyCommit can change commit[0], and that value picks ACK or NAK
                        // below.
                        bool[] commit = new bool[] { true };
                        // The loop condition keeps offset inside data here. Without an EOL, commit
                        // becomes false and offset is not advanced, so that byte is examined again
                        // in state 0.
                        if (data[offset] != eolChar)
                        {
                            NotifyMessage(671, "An EOL character was not received immediately after the end block character.");
                            this.LogInfo("An EOL character was not received immediately after the end block character.");
                            commit = new bool[1];
                        }
                        else
                        {
                            this.LogVerbose("Received an EOL character.");
                            offset++;
                        }

                        NotifyBlockEnd();
                        // The reply has the same four bytes that BuildAckMessage or
                        // BuildNakMessage would build, and it is passed to Hq.
                        if (mllpVersion == 2)
                        {
                            NotifyCommit(commit);
                            if (commit[0])
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");

                                this.Hq(new byte[] { startBlockChar, ackChar, endBlockChar, eolChar });
                            }
                            else
                            {
                                this.LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");

                                this.Hq(new byte[] { startBlockChar, nakChar, endBlockChar, eolChar });
                            }
                        }

                        this.LogInfo("Received data successfully.");
                        state = 0;
                        break;
                }
            }

            // The deadline is cleared only between frames, so an idle link never times out but a
            // frame cut off partway still does.
            if (state == 0)
            {
                receiveDeadline = -1L;
            }
        }

        /// <summary>
        /// Targets are tried in order: the output stream, then an open file, then the outputData
        /// buffer.
        /// </summary>
        private void WriteReceivedData(byte[] block, bool endOfBlock)
        {
            Exception error;
            if (GetOutputStream() != null)
            {
                this.LogInfo("Writing received data to the output stream.");
                GetOutputStream().LL(block);
            }
            else if (fileStream != null)
            {
                try
                {
                    this.LogInfo("Writing received data to the output file \"" + this.GetOutputFileName() + "\".");
                    fileStream.LL(block);
                }
                catch (Exception writeError)
                {
                    // On a write failure the file is closed with close errors ignored and
                    // fileStream is set to null before the write error is thrown on, so the
                    // finally block below finds no file to close.
                    error = writeError;
                    try
                    {
                        fileStream.ZA();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        fileStream = null;
                    }

                    throw error;
                }
                finally
                {
                    // After the last body chunk the file is closed and released, so the next data
                    // frame opens its own file in state 1.
                    if (endOfBlock && (fileStream != null))
                    {
                        try
                        {
                            fileStream.ZA();
                        }
                        catch (Exception closeError)
                        {
                            error = closeError;
                        }
                        finally
                        {
                            fileStream = null;
                        }
                    }
                }
            }
            else
            {
                this.LogInfo("Writing received data to OutputData.");
                outputData.e(block);
            }
        }

        public override void OnConnected(int connectionId, string description)
        {
            this.LogInfo("Remote host connected.");
            if (listener != null)
            {
                listener.gt(connectionId, description);
            }
        }

        public override void NotifyTransfer(string source, int code, string message, string detail)
        {
			if (listener != null)
            {
                listener.UA(source, code, message);
            }
        }

        public override void NotifyMessage(int code, string message)
        {
            if (listener != null)
            {
                listener.gA(code, message);
            }
        }

        /// <summary>
        /// A disconnect in the middle of a frame closes any open file with a 672 message and drops
        /// the frame state and timer before the listener is told.
        /// </summary>
        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            this.LogInfo("Remote host disconnected.");

            if (state != 0)
            {
                if (fileStream != null)
                {
                    NotifyMessage(672, "A network interruption forced the closure of the file stream.");
                    try
                    {
                        fileStream.ZA();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        fileStream = null;
                    }
                }

                state = 0;
                receiveDeadline = -1L;
            }

            if (listener != null)
            {
                listener.gL(code, description);
            }
        }

        public override void NotifyEvent(int level, string message, string category)
        {
            if (listener != null)
            {
                listener.UZ(level, message, category);
            }
        }

        public void NotifyAck(bool positive)
        {
            if (listener != null)
            {
                listener.qFJ(positive);
            }
        }

        public void NotifyCommit(bool[] commit)
        {
            if (listener != null)
            {
                listener.qFY(commit);
            }
        }

        public void NotifyBlockStart()
        {
            if (listener != null)
            {
                listener.qFS();
            }
        }

        public void NotifyBlockData(long total, byte[] block)
        {
            if (listener != null)
            {
                listener.gZ(total, block);
            }
        }

        public void NotifyBlockEnd()
        {
            if (listener != null)
            {
                listener.qFM();
            }
        }

        /// <summary>
        /// A linear scan from start; it returns -1 for null or empty data, for a start at or past
        /// the end, or when the byte is absent.
        /// </summary>
        private int IndexOf(byte[] data, byte value, int start)
        {
            if ((data == null) || (data.Length == 0) || (start >= data.Length))
            {
                return -1;
            }

            for (int i = start; i < data.Length; i++)
            {
                if (data[i] == value)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Built from the current fields on every call, so framing bytes changed by ReadSetting
        /// take effect at the next comparison.
        /// </summary>
        private byte[] BuildAckMessage()
        {
            byte[] message;
            message = new byte[] { startBlockChar, ackChar, endBlockChar, eolChar };
            return message;
        }

        private byte[] BuildNakMessage()
        {
            byte[] message;
            message = new byte[] { startBlockChar, nakChar, endBlockChar, eolChar };
            return message;
        }

        private void LogInfo(string message)
        {
            Log(1, message, "INFO");
        }

        private void LogVerbose(string message)
        {
            Log(2, message, "VERBOSE");
        }

        /// <summary>
        /// E.g. with the default logLevel 1, INFO passes and VERBOSE is dropped; logLevel 2 passes
        /// both and 0 passes neither.
        /// </summary>
        private void Log(int level, string message, string category)
        {
            if (level > logLevel)
            {
                return;
            }

            NotifyEvent(level, message, category);
        }
    }
}
