/*
 * Runs the same four-state frame parser for one server-side socket, taking framing bytes, timeout
 * and the reply switch from the owning TransferServer and reporting every event to it along with
 * w(). Chunks come in through OnDataReceived under a lock, restart the deadline and go through
 * ProcessData. ProcessData keeps state, bytesReceived and pendingHeader across calls, so a frame
 * can span chunks. Body bytes go to an output stream, an opened file or outputData, and ResetState
 * and OnDisconnected close any file left open.
 */
using System;
using System.Net.Sockets;
using Compression;

namespace Compression
{
    internal sealed class MllpSocketReceiver : SocketTransportBase
    {
        private string outputFileName = "";
        private ByteStream outputStream = null;
        private ByteBuffer2 outputData = new ByteBuffer2();
        private TransferServer server = null;
        private ByteStream fileStream = null;
        private long receiveDeadline = -1L;
        private long bytesReceived = -1L;
        private int state = 0;
        private string inputFileName = "";
        private ByteStream inputStream = null;
        private byte[] inputData = ByteDefaults.ekh;
        private bool ackReceived = false;
        private bool nakReceived = false;
        private ByteBuffer2 pendingHeader = new ByteBuffer2();

        internal MllpSocketReceiver(TransferServer server, Socket socket, object context, String connectionId) : base(server, socket, context, connectionId)
        {
            this.server = server;
        }

        public override void OnDataReceived(byte[] data, bool isPartial)
        {
            // The lock on ekt serializes chunk handling for this connection's shared frame state
            // and file; base.OnDataReceived also runs inside it.
            lock (ekt)
            {
                base.OnDataReceived(data, isPartial);
                try
                {
                    // The server's timeout is read again for each chunk, so a change on the server
                    // applies from the next chunk on; a value of 0 or less starts no timer.
                    if (server.GetReceiveTimeout() > 0)
                    {
                        StartReceiveTimer(server.GetReceiveTimeout());
                    }

                    ProcessData(data);
                }
                catch (Exception ex)
                {
                    this.SE(ex);
                }
            }
        }

        private void ProcessData(byte[] data)
        {
            server.LogVerbose(w(), "Receiving " + data.Length + " bytes of data.");
            for (int offset = 0; offset < data.Length;)
            {
                switch (state)
                {
                    case 0:
                        // The start block character comes from the server on each search rather
                        // than being cached, so every connection follows the server's current
                        // setting.
                        int index = IndexOf(data, server.GetStartBlockChar(), offset);
                        if (index != offset)
                        {
                            byte[] skipped = (index < 0) ? ArrayUtilities.Q(data, offset, data.Length - offset) : ArrayUtilities.Q(data, offset, index - offset);
                            server.OnErrorReported(w(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ArrayUtilities.ib(skipped) + ").");
                            server.LogInfo(w(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + ArrayUtilities.ib(skipped) + ").");
                            if (index < 0)
                            {
                                receiveDeadline = -1L;
                                return;
                            }
                        }

                        server.LogVerbose(w(), "Received a start block character.");
						bytesReceived = 0L;
						outputData.a();
						this.pendingHeader.a();
                        offset = index;
                        state = 1;
                        break;
                    case 1:
                        // A short frame start waits in pendingHeader until four bytes can be
                        // compared. Once enough bytes exist, the held bytes and the rest of the
                        // chunk become data and offset restarts at 0.
                        if (this.pendingHeader.f() + data.Length - offset < 4)
                        {
                            this.pendingHeader.e(ArrayUtilities.Q(data, offset, data.Length - offset));
                            offset = data.Length;
                            break;
                        }

                        if (this.pendingHeader.f() > 0)
                        {
                            this.pendingHeader.e(ArrayUtilities.Q(data, offset, data.Length - offset));
                            data = this.pendingHeader.v();
                            this.pendingHeader.a();
                            offset = 0;
                        }

                        // A four-byte ACK or NAK frame is reported to OnFlagChanged as true or
                        // false and consumed. Any other frame starts a body, opening a file only
                        // when no output stream is set but a file name is.
                        byte[] header = ArrayUtilities.Q(data, offset, 4);
                        if (ArrayUtilities.c(header, BuildAckMessage()))
                        {
                            ackReceived = true;
                            state = 0;
							server.OnFlagChanged(w(), true);
                            offset += 4;
                            break;
                        }

                        if (ArrayUtilities.c(header, BuildNakMessage()))
                        {
                            nakReceived = true;
                            state = 0;
							server.OnFlagChanged(w(), false);
                            offset += 4;
                            break;
                        }

                        server.OnTextSent(w());
                        if (GetOutputStream() == null && GetOutputFileName().Length > 0)
                        {
                            fileStream = new FileOutputStream(GetOutputFileName());
                        }

                        offset++;
                        state = 2;
                        break;
                    case 2:
                        // count runs to the end block or to the end of the chunk; bytesReceived is
                        // a long here, so the running total given to OnBlockReceived has the range
                        // of long.
                        index = IndexOf(data, server.GetEndBlockChar(), offset);
                        int count = (index < 0) ? data.Length - offset : index - offset;
                        byte[] block = ArrayUtilities.Q(data, offset, count);
                        bytesReceived = bytesReceived + count;
                        server.LogVerbose(w(), "Received " + count + " bytes of data.");
                        server.OnBlockReceived(w(), bytesReceived, block);
                        this.WriteReceivedData(block, index >= 0);
                        if (index >= 0)
                        {
                            server.LogVerbose(w(), "Received an end block character.");
                            state = 3;
                        }

                        offset = (index >= 0) ? index + 1 : data.Length;
                        break;
                    case 3:
                        bool[] commit = new bool[] { true };
						// A missing EOL makes commit false and leaves offset on that byte, so
						// state 0 examines it again.
						if (data[offset] != server.GetEolChar())
						{
							server.OnErrorReported(w(), 671, "An EOL character was not received immediately after the end block character.");
							server.LogInfo(w(), "An EOL character was not received immediately after the end block character.");
							commit = new bool[1];
						}
						else
						{
							server.LogVerbose(w(), "Received an EOL character.");
							offset++;
						}

						server.OnTextReceived(w());
						// A reply is sent only when server.IsProtocolReady() is true.
						// OnStateFlagsChanged can change commit[0] through the array before ACK or
						// NAK is chosen.
						if (server.IsProtocolReady())
						{
							server.OnStateFlagsChanged(w(), commit);
							if (commit[0])
							{
								server.LogInfo(w(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
						        
                                this.Hq(BuildAckMessage());
							}
							else
							{
								server.LogInfo(w(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
						        
                                this.Hq(BuildNakMessage());
							}
						}

						server.LogInfo(w(), "Received data successfully.");
						state = 0;
                        break;
                }
            }

            // The timer is cleared only between frames, so a stall inside a frame can still time
            // out.
            if (state == 0)
            {
                receiveDeadline = -1L;
            }
        }

        /// <summary>
        /// Targets are tried in the same order as elsewhere: output stream, then file, then
        /// outputData. A failed write closes and clears the file before rethrowing, and the end of
        /// a frame closes the file.
        /// </summary>
        private void WriteReceivedData(byte[] block, bool endOfBlock)
        {
            Exception error;
            if (GetOutputStream() != null)
            {
                server.LogInfo(w(), "Writing received data to the output stream.");
                GetOutputStream().LL(block);
            }
            else if (fileStream != null)
            {
                try
                {
                    server.LogInfo(w(), "Writing received data to the output file \"" + this.GetOutputFileName() + "\").");
                    fileStream.LL(block);
                }
                catch (Exception writeError)
                {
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
                server.LogInfo(w(), "Writing received data to OutputData.");
                outputData.e(block);
            }
        }

        /// <summary>
        /// Clears only the frame state and the timer, and closes an open file. Targets and buffered
        /// header bytes are kept.
        /// </summary>
        public void ResetState()
        {
            receiveDeadline = -1L;
            bytesReceived = -1L;
            state = 0;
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

        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            // Only a disconnect during a frame closes the file, reporting 672 first; this override
            // does not change state or receiveDeadline.
            if (state != 0)
            {
                if (fileStream != null)
                {
                    server.OnErrorReported(w(), 672, "A network interruption forced the closure of the file stream.");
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

        public void StartReceiveTimer(long seconds)
        {
            receiveDeadline = ArrayCopier.m() + (seconds * 1000);
        }

        /// <summary>
        /// Returns -1 for null or empty data, for a start at or past the end, or when the byte is
        /// absent.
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
        /// Built from the server's current characters on every call, so comparisons and replies
        /// follow changes made on the server.
        /// </summary>
        private byte[] BuildAckMessage()
        {
            byte[] message;
            message = new byte[] { server.GetStartBlockChar(), server.GetAckChar(), server.GetEndBlockChar(), server.GetEolChar() };
            return message;
        }

        private byte[] BuildNakMessage()
        {
            byte[] message;
            message = new byte[] { server.GetStartBlockChar(), server.GetNakChar(), server.GetEndBlockChar(), server.GetEolChar() };
            return message;
        }
    }
}
