/*
 * Receives MLLP-framed data through a four-state machine that OnDataReceived drives one packet at
 * a time. State 0 looks for the start block byte, state 1 tells a four-byte ACK/NAK frame from a
 * data block, and state 2 copies bytes up to the end block. State 3 checks for the trailing EOL
 * and, under version 2, sends back an ACK or NAK frame. Each chunk goes to the output stream if
 * one is set, else to an open file, else to outputData. A deadline is re-armed per packet and
 * checked in OnTimeoutCheck; a disconnect also returns the machine to state 0. Events and log
 * lines reach the owner only when it implements IMllpEventListener.
 */
using System;
using System.Net.Sockets;

namespace QueryRewriting
{
    internal sealed class MllpReceiver : ReceiverBase
    {
        public MllpReceiver(object owner, object noUse) : base(owner, noUse)
        {
            // If the owner does not implement the interface, listener stays null and every
            // notification and log forward below does nothing.
            if (owner is IMllpEventListener eventListener)
            {
                listener = eventListener;
            }
        }

        public string GetFileName()
        {
            return fileName;
        }

        public OutputStream GetOutputStream()
        {
            return outputStream;
        }

        public long GetTimeoutTicks()
        {
            return timeoutTicks;
        }

        /// <summary>
        /// The deadline is Etr() plus seconds times 1000. With seconds 30 and Etr() at 5000 it
        /// becomes 35000. ProcessData clears it to -1 whenever a packet ends with the machine back
        /// in state 0.
        /// </summary>
        public void SetTimeout(long seconds)
        {
            timeoutTicks = ArrayHelper.Etr() + seconds * 1000L;
        }

        protected internal override string ParseSetting(OptionReader option)
        {
            string result;
            // Each framing setting follows the same pattern. When T() is true, the stored text is
            // returned and nothing changes. Otherwise the byte is taken from S() and the text form
            // from i().
            if (option.D("StartBlockChar"))
            {
                if (option.T())
                {
                    result = startBlockCharText;
                    return result;
                }
                // Only the low eight bits are kept; 267 & 255 gives 11.
                startBlockChar = (byte)(option.S() & 255);
                startBlockCharText = option.i();
            }
            else if (option.D("EndBlockChar"))
            {
                if (option.T())
                {
                    result = endBlockCharText;
                    return result;
                }
                endBlockChar = (byte)(option.S() & 255);
                endBlockCharText = option.i();
            }
            else if (option.D("EOLChar"))
            {
                if (option.T())
                {
                    result = eolCharText;
                    return result;
                }
                eolChar = (byte)(option.S() & 255);
                eolCharText = option.i();
            }
            else if (option.D("ACKChar"))
            {
                if (option.T())
                {
                    result = ackCharText;
                    return result;
                }
                ackChar = (byte)(option.S() & 255);
                ackCharText = option.i();
            }
            else if (option.D("NAKChar"))
            {
                if (option.T())
                {
                    result = nakCharText;
                    return result;
                }
                nakChar = (byte)(option.S() & 255);
                nakCharText = option.i();
            }
            else if (option.D("ReceiveTimeout"))
            {
                if (option.T())
                {
                    // The timeout is returned as decimal text, for example "30".
                    result = string.Concat(receiveTimeout);
                    return result;
                }
                // A value of 0 or less stops OnDataReceived from arming a deadline.
                receiveTimeout = option.S();
            }
            else if (option.D("LogLevel"))
            {
                if (option.T())
                {
                    result = string.Concat(logLevel);
                    return result;
                }
                // Log drops any message whose level is above this value.
                logLevel = option.S();
            }
            else
            {
                // Names not handled here go to the base class, and its answer is returned
                // unchanged.
                return base.ParseSetting(option);
            }
            // A successful set returns an empty string.
            result = "";
            return result;
        }

        public override void ResetState()
        {
            base.ResetState();
            auxStream = null;
            pendingText = "";
            lastData = null;
            mllpVersion = 2;
            // These are the usual MLLP framing bytes (0x0B start, 0x1C end, 0x0D carriage return)
            // and the ASCII ACK and NAK codes. The text fields below mirror them for ParseSetting
            // queries.
            startBlockChar = 11;
            endBlockChar = 28;
            eolChar = 13;
            ackChar = 6;
            nakChar = 21;
            ackReceived = false;
            nakReceived = false;
            startBlockCharText = "0x0B";
            endBlockCharText = "0x1C";
            eolCharText = "0x0D";
            ackCharText = "0x06";
            nakCharText = "0x15";
            outputStream = null;
            fileName = "";
            outputData.v();
            state = 0;
            // -1 marks "no block started yet"; state 0 sets it to 0 when a start block is found.
            bytesReceived = -1;
            receiveTimeout = 0;
            timeoutTicks = -1L;
            logLevel = 1;
        }

        /// <summary>
        /// When the deadline passes, framing returns to looking for a start block and the partial
        /// block is dropped. An open file is closed here.
        /// </summary>
        internal override void OnTimeoutCheck(int ticks)
        {
            base.OnTimeoutCheck(ticks);
            // A deadline of -1 means disarmed, so the check only fires after OnDataReceived has
            // armed one and no finished block has cleared it.
            if (GetTimeoutTicks() > 0L && ArrayHelper.Etr() > GetTimeoutTicks())
            {
                OnEvent(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
                state = 0;
                timeoutTicks = -1L;
                if (fileOutput != null)
                {
                    try
                    {
                        // Close errors are swallowed, and the field is nulled in finally so that a
                        // later WriteData never writes to a half-closed file.
                        fileOutput.Eux();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        fileOutput = null;
                    }
                }
            }
        }

        /// <summary>
        /// The deadline is re-armed before every packet, so it measures the time since the last
        /// packet arrived, not since the block began.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool flag)
        {
            try
            {
                if (receiveTimeout > 0)
                {
                    SetTimeout(receiveTimeout);
                }
                ProcessData(data);
            }
            catch (Exception ex)
            {
                // Any exception from framing or writing is handed to lu instead of reaching the
                // caller. The state is left at whatever value it had reached.
                lu(ex);
            }
        }

        /// <summary>
        /// Each state moves i forward or returns, and the loop ends once the packet is used up.
        /// state, frameBuffer and bytesReceived persist between calls, so a block or a control
        /// frame can span several packets.
        /// </summary>
        private void ProcessData(byte[] data)
        {
            LogVerbose(string.Concat("Receiving ", data.Length, " bytes of data."));
            for (var i = 0; i < data.Length;)
            {
                switch (state)
                {
                    case 0:
                    {
                        var start = IndexOf(data, startBlockChar, i);
                        if (start != i)
                        {
                            // Bytes before the start byte are dropped, but they are reported
                            // hex-encoded first. If there is no start byte at all, the whole rest
                            // of the packet is dropped.
                            var ignored = start < 0 ? StringHelper2.c(data, i, data.Length - i) : StringHelper2.c(data, i, start - i);
                            OnEvent(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper2.iF(ignored) + ").");
                            LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper2.iF(ignored) + ").");
                            if (start < 0)
                            {
                                // With no block in progress the deadline is cleared before
                                // returning.
                                timeoutTicks = -1L;
                                return;
                            }
                        }
                        LogVerbose("Received a start block character.");
                        bytesReceived = 0;
                        outputData.v();
                        frameBuffer.v();
                        // i stays on the start byte itself, so state 1 compares a four-byte frame
                        // that begins with it.
                        i = start;
                        state = 1;
                        break;
                    }
                    case 1:
                        // Four bytes from the start byte are needed to compare against the ACK/NAK
                        // frames. If a packet ends with only [0x0B, 0x06], those 2 bytes are
                        // buffered, i jumps to the end, and the check waits for the next packet.
                        if (frameBuffer.c() + data.Length - i < 4)
                        {
                            frameBuffer.K(StringHelper2.c(data, i, data.Length - i));
                            i = data.Length;
                        }
                        else
                        {
                            if (frameBuffer.c() > 0)
                            {
                                frameBuffer.K(StringHelper2.c(data, i, data.Length - i));
                                // The buffered bytes and the rest of this packet are merged, and
                                // for the remainder of this call data refers to the merged array
                                // with i reset to 0.
                                data = frameBuffer.U();
                                frameBuffer.v();
                                i = 0;
                            }
                            var frame = StringHelper2.c(data, i, 4);
                            // A match on [start, ACK, end, EOL] is a commit acknowledgement, not
                            // data: the listener gets true, the 4 bytes are skipped and the
                            // machine goes back to state 0.
                            if (StringHelper2.RR(frame, GetAckFrame()))
                            {
                                ackReceived = true;
                                state = 0;
                                NotifyCommit(true);
                                i += 4;
                                break;
                            }
                            if (StringHelper2.RR(frame, GetNakFrame()))
                            {
                                nakReceived = true;
                                state = 0;
                                NotifyCommit(false);
                                i += 4;
                                break;
                            }
                            // Anything else starts a data block. A file is opened only when no
                            // output stream is set and a file name is present.
                            NotifyDataStart();
                            if (GetOutputStream() == null && GetFileName().Length > 0)
                            {
                                fileOutput = new FileOutput(GetFileName());
                            }
                            // The increment skips the start byte so it is not written as data.
                            i++;
                            state = 2;
                            break;
                        }
                        break;
                    case 2:
                    {
                        var end = IndexOf(data, endBlockChar, i);
                        // The count excludes the end byte. With i at 1 and the end byte at 11, 10
                        // bytes are taken and i moves to 12. Without an end byte, the rest of the
                        // packet is taken and the machine stays in state 2.
                        var count = end < 0 ? data.Length - i : end - i;
                        var chunk = StringHelper2.c(data, i, count);
                        bytesReceived += count;
                        LogVerbose(string.Concat("Received ", count, " bytes of data."));
                        NotifyDataChunk(bytesReceived, chunk);
                        // Passing true when the end byte was found lets WriteData close the file
                        // after this last chunk.
                        WriteData(chunk, end >= 0);
                        if (end >= 0)
                        {
                            LogVerbose("Received an end block character.");
                            state = 3;
                        }
                        i = end >= 0 ? end + 1 : data.Length;
                        break;
                    }
                    case 3:
                    {
                        var acks = new[] {
                            true
                        };
                        // The loop condition guarantees data[i] exists. If the end byte was the
                        // last byte of a packet, this check runs on the first byte of the next
                        // packet.
                        if (data[i] != eolChar)
                        {
                            OnEvent(671, "An EOL character was not received immediately after the end block character.");
                            LogInfo("An EOL character was not received immediately after the end block character.");
                            // A missing EOL turns the verdict into false. i is not advanced, so
                            // the byte is scanned again in state 0.
                            acks = new bool[1];
                        }
                        else
                        {
                            LogVerbose("Received an EOL character.");
                            i++;
                        }
                        NotifyBlockEnd();
                        if (mllpVersion == 2)
                        {
                            NotifyAcks(acks);
                            // acks[0] is read after the listener call, so the value it holds at
                            // that point chooses between the ACK and the NAK frame.
                            if (acks[0])
                            {
                                LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                lN(new byte[] {
                                    startBlockChar,
                                    ackChar,
                                    endBlockChar,
                                    eolChar
                                });
                            }
                            else
                            {
                                LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                lN(new byte[] {
                                    startBlockChar,
                                    nakChar,
                                    endBlockChar,
                                    eolChar
                                });
                            }
                        }
                        LogInfo("Received data successfully.");
                        state = 0;
                        break;
                    }
                }
            }
            // The deadline is cleared only when a packet ends between blocks. A partial block
            // keeps its deadline running.
            if (state == 0)
            {
                timeoutTicks = -1L;
            }
        }

        private void WriteData(byte[] chunk, bool last)
        {
            // Destinations are tried in order: the output stream, then the open file, then
            // outputData. Only one of them receives each chunk.
            if (GetOutputStream() != null)
            {
                LogInfo("Writing received data to the output stream.");
                GetOutputStream().JC(chunk);
                return;
            }
            if (fileOutput != null)
            {
                try
                {
                    LogInfo("Writing received data to the output file \"" + GetFileName() + "\".");
                    fileOutput.JC(chunk);
                    // The return inside try still runs the finally below, so the file is closed
                    // after the last chunk.
                    return;
                }
                catch (Exception exception)
                {
                    // On a failed write the file is closed, with close errors ignored, and nulled
                    // before the exception is rethrown. The finally then sees null and does
                    // nothing more.
                    try
                    {
                        fileOutput.Eux();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        fileOutput = null;
                    }
                    throw exception;
                }
                finally
                {
                    if (last && fileOutput != null)
                    {
                        try
                        {
                            fileOutput.Eux();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            fileOutput = null;
                        }
                    }
                }
            }
            // This is reached only when there is neither an output stream nor an open file.
            LogInfo("Writing received data to OutputData.");
            outputData.K(chunk);
        }

        public override void OnConnected(int code, string description)
        {
            LogInfo("Remote host connected.");
            if (listener != null)
            {
                listener.GH(code, description);
            }
        }

        public override void OnMessageSent(string value, int code, string detail, string extra)
        {
            if (listener != null)
            {
                listener.rJ(value, code, detail);
            }
        }

        public override void OnEvent(int code, string message)
        {
            if (listener != null)
            {
                listener.GJ(code, message);
            }
        }

        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            LogInfo("Remote host disconnected.");
            // The file is closed only when a block was in progress. state and the deadline are
            // reset either way, so the next connection starts by looking for a start block.
            if (state != 0 && fileOutput != null)
            {
                OnEvent(672, "A network interruption forced the closure of the file stream.");
                try
                {
                    fileOutput.Eux();
                }
                catch (Exception)
                {
                }
                finally
                {
                    fileOutput = null;
                }
            }
            state = 0;
            timeoutTicks = -1L;
            if (listener != null)
            {
                listener.GY(code, description);
            }
        }

        public override void OnLog(int level, string message, string levelName)
        {
            if (listener != null)
            {
                listener.rz(level, message, levelName);
            }
        }

        /// <summary>
        /// Called with true for an ACK frame and false for a NAK frame.
        /// </summary>
        public void NotifyCommit(bool flag)
        {
            if (listener != null)
            {
                listener.EMY(flag);
            }
        }

        public void NotifyAcks(bool[] acks)
        {
            if (listener != null)
            {
                listener.EMJ(acks);
            }
        }

        public void NotifyDataStart()
        {
            if (listener != null)
            {
                listener.Eos();
            }
        }

        public void NotifyDataChunk(long total, byte[] chunk)
        {
            if (listener != null)
            {
                listener.Gz(total, chunk);
            }
        }

        public void NotifyBlockEnd()
        {
            if (listener != null)
            {
                listener.Eot();
            }
        }

        /// <summary>
        /// Linear scan from startIndex. Returns -1 for null or empty data, for a start past the
        /// end, or when the byte is absent.
        /// </summary>
        private int IndexOf(byte[] data, byte value, int startIndex)
        {
            if (data == null || data.Length == 0 || startIndex >= data.Length)
            {
                return -1;
            }
            for (var index = startIndex; index < data.Length; index++)
            {
                if (data[index] == value)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// The frame is rebuilt on each call, so framing bytes changed through ParseSetting take
        /// effect for the next comparison.
        /// </summary>
        private byte[] GetAckFrame()
        {
            return new[] {
                startBlockChar,
                ackChar,
                endBlockChar,
                eolChar
            };
        }

        private byte[] GetNakFrame()
        {
            return new[] {
                startBlockChar,
                nakChar,
                endBlockChar,
                eolChar
            };
        }

        private void LogInfo(string message)
        {
            Log(1, message, "INFO");
        }

        private void LogVerbose(string message)
        {
            Log(2, message, "VERBOSE");
        }

        private void Log(int level, string message, string levelName)
        {
            // INFO is level 1 and VERBOSE is level 2. With the default logLevel of 1, verbose
            // messages are dropped; 0 drops both.
            if (level > logLevel)
            {
                return;
            }
            OnLog(level, message, levelName);
        }

        private string fileName = "";
        private OutputStream outputStream;
        private UploadStream outputData = new UploadStream();
        private OutputStream fileOutput;
        /// <summary>
        /// Holds the start of a possible ACK/NAK frame, fewer than four bytes, until more data
        /// arrives.
        /// </summary>
        private UploadStream frameBuffer = new UploadStream();
        private string pendingText = "";
        private OutputStream auxStream;
        private byte[] lastData = StringUtil.E;
        private int mllpVersion = 2;
        private byte startBlockChar = 11;
        private byte endBlockChar = 28;
        private byte eolChar = 13;
        private byte ackChar = 6;
        private byte nakChar = 21;
        private bool ackReceived;
        private bool nakReceived;
        /// <summary>
        /// The framing state, from 0 to 3, as handled in ProcessData.
        /// </summary>
        private int state;
        private int bytesReceived = -1;
        private long timeoutTicks = -1L;
        private int receiveTimeout;
        private int logLevel = 1;
        private string startBlockCharText = "0x0B";
        private string endBlockCharText = "0x1C";
        private string eolCharText = "0x0D";
        private string ackCharText = "0x06";
        private string nakCharText = "0x15";
        private IMllpEventListener listener;
    }
}
