/*
 * Runs the same four-state MLLP framing for one accepted socket. Framing bytes, the timeout value,
 * the choice whether to answer with ACK/NAK, and all logging and events come from the
 * IReceiverHost, tagged with S(). Each packet is handled under a lock after the base class has
 * seen it. A positive host timeout re-arms the deadline, which ProcessData clears when a packet
 * ends between blocks. Chunks go to an output stream, an open file or the outputData buffer, in
 * that order, and a disconnect in the middle of a block closes the file.
 */
using System;
using System.Net.Sockets;

namespace QueryRewriting
{
    internal sealed class MllpSocketReceiver : SocketReceiverBase
    {
        internal MllpSocketReceiver(IReceiverHost receiverHost, Socket socket, object use, string name) : base(receiverHost, socket, use, name)
        {
            host = receiverHost;
        }

        public override void OnDataReceived(byte[] data, bool flag)
        {
            // Calls that lock on c cannot run their state machine steps at the same time, so
            // state, frameBuffer and bytesReceived are never updated by two packets at once.
            lock (c)
            {
                base.OnDataReceived(data, flag);
                try
                {
                    // A positive host.O() re-arms the deadline before each packet. Otherwise the
                    // current deadline is left as it is.
                    if (host.O() > 0)
                    {
                        SetTimeout(host.O());
                    }
                    ProcessData(data);
                }
                catch (Exception ex)
                {
                    lu(ex);
                }
            }
        }

        private void ProcessData(byte[] data)
        {
            host.m(S(), string.Concat("Receiving ", data.Length, " bytes of data."));
            for (var i = 0; i < data.Length;)
            {
                switch (state)
                {
                    case 0:
                    {
                        // The search starts at i for the byte host.g() returns, which also begins
                        // the ACK and NAK frames.
                        var start = IndexOf(data, host.g(), i);
                        if (start != i)
                        {
                            var ignored = start < 0 ? StringHelper2.c(data, i, data.Length - i) : StringHelper2.c(data, i, start - i);
                            host.Q(S(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper2.iF(ignored) + ").");
                            host.i(S(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper2.iF(ignored) + ").");
                            if (start < 0)
                            {
                                // Unlike the end of the method, this early return leaves
                                // timeoutTicks unchanged.
                                return;
                            }
                        }
                        host.m(S(), "Received a start block character.");
                        bytesReceived = 0L;
                        outputData.v();
                        frameBuffer.v();
                        i = start;
                        state = 1;
                        break;
                    }
                    case 1:
                        // Same four-byte rule as a single-packet frame. For example, 2 bytes at
                        // the end of a packet are buffered and joined with the next packet before
                        // the comparison.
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
                                data = frameBuffer.U();
                                frameBuffer.v();
                                i = 0;
                            }
                            var frame = StringHelper2.c(data, i, 4);
                            // A matching frame is reported to the host as true (ACK) or false
                            // (NAK), and its 4 bytes are skipped.
                            if (StringHelper2.RR(frame, GetAckFrame()))
                            {
                                ackReceived = true;
                                state = 0;
                                host.b(S(), true);
                                i += 4;
                                break;
                            }
                            if (StringHelper2.RR(frame, GetNakFrame()))
                            {
                                nakReceived = true;
                                state = 0;
                                host.b(S(), false);
                                i += 4;
                                break;
                            }
                            host.K(S());
                            if (GetOutputStream() == null && GetFileName().Length > 0)
                            {
                                fileOutput = new FileOutput(GetFileName());
                            }
                            // The increment skips the start byte; data begins after it.
                            i++;
                            state = 2;
                            break;
                        }
                        break;
                    case 2:
                    {
                        var end = IndexOf(data, host.w(), i);
                        // With i at 1 and the end byte at 11, 10 bytes are passed on and i moves
                        // to 12. Without an end byte the whole rest is passed on and the state
                        // stays 2.
                        var count = end < 0 ? data.Length - i : end - i;
                        var chunk = StringHelper2.c(data, i, count);
                        bytesReceived += count;
                        host.m(S(), string.Concat("Received ", count, " bytes of data."));
                        host.e(S(), bytesReceived, chunk);
                        WriteData(chunk, end >= 0);
                        if (end >= 0)
                        {
                            host.m(S(), "Received an end block character.");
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
                        // As in single-packet framing, a missing EOL is not consumed, and the
                        // verdict passed to the host becomes false.
                        if (data[i] != host.c())
                        {
                            host.Q(S(), 671, "An EOL character was not received immediately after the end block character.");
                            host.i(S(), "An EOL character was not received immediately after the end block character.");
                            acks = new bool[1];
                        }
                        else
                        {
                            host.m(S(), "Received an EOL character.");
                            i++;
                        }
                        host.P(S());
                        // The reply depends on host.K(). acks[0] is read after host.A has been
                        // called, so its value then picks ACK or NAK.
                        if (host.K())
                        {
                            host.A(S(), acks);
                            if (acks[0])
                            {
                                host.i(S(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
                                lN(GetAckFrame());
                            }
                            else
                            {
                                host.i(S(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
                                lN(GetNakFrame());
                            }
                        }
                        host.i(S(), "Received data successfully.");
                        state = 0;
                        break;
                    }
                }
            }
            // The deadline is disarmed only when no block is in progress at the end of the packet.
            if (state == 0)
            {
                timeoutTicks = -1L;
            }
        }

        /// <summary>
        /// Each chunk goes to exactly one sink. On a failed file write, the file is closed and
        /// nulled before the exception is rethrown. When last is true, the finally closes the file
        /// after the chunk.
        /// </summary>
        private void WriteData(byte[] chunk, bool last)
        {
            if (GetOutputStream() != null)
            {
                host.i(S(), "Writing received data to the output stream.");
                GetOutputStream().JC(chunk);
            }
            else if (fileOutput != null)
            {
                try
                {
                    host.i(S(), "Writing received data to the output file \"" + GetFileName() + "\").");
                    fileOutput.JC(chunk);
                }
                catch (Exception exception)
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
            else
            {
                host.i(S(), "Writing received data to OutputData.");
                outputData.K(chunk);
            }
        }

        /// <summary>
        /// Only the timeout, the counter and the state are reset. outputData and frameBuffer are
        /// emptied at the next start block instead.
        /// </summary>
        public void ResetState()
        {
            timeoutTicks = -1L;
            bytesReceived = -1L;
            state = 0;
        }

        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            // The file is closed only in the middle of a block. state and timeoutTicks are not
            // changed here.
            if (state != 0 && fileOutput != null)
            {
                host.Q(S(), 672, "A network interruption forced the closure of the file stream.");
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

        public void SetTimeout(long seconds)
        {
            // With seconds 30 and Etr() at 5000, the deadline becomes 35000.
            timeoutTicks = ArrayHelper.Etr() + seconds * 1000L;
        }

        /// <summary>
        /// Returns -1 for null or empty data, for a start index past the end, or when the byte is
        /// absent.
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
        /// Built from the host on each call, so the comparison always uses the host's current
        /// values.
        /// </summary>
        private byte[] GetAckFrame()
        {
            return new[] {
                host.g(),
                host.Q(),
                host.w(),
                host.c()
            };
        }

        private byte[] GetNakFrame()
        {
            return new[] {
                host.g(),
                host.i(),
                host.w(),
                host.c()
            };
        }

        private string fileName = "";
        private OutputStream outputStream;
        private UploadStream outputData = new UploadStream();
        private IReceiverHost host;
        private OutputStream fileOutput;
        private long timeoutTicks = -1L;
        private long bytesReceived = -1L;
        private int state;
        private bool ackReceived;
        private bool nakReceived;
        private UploadStream frameBuffer = new UploadStream();
    }
}
