/*
 * Runs the server side of the same framed exchange over an accepted socket, taking framing bytes,
 * version behaviour, timeout and all logging from the SessionSettings owner rather than from its
 * own fields. SendData writes the start byte, payload, end byte and EOL byte while holding the
 * lock x, and may then wait for an acknowledgement. NotifyDataReceived takes the same lock and
 * drives ProcessReceivedData, a four-state parser whose state, pendingAck and bytesReceived
 * persist between packets. Received payload goes through WriteReceivedData to a stream, a
 * per-block file or outputData. The accessor names at the end do not match the fields they read
 * and write, so go by the field each one uses.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace QueryRewriting
{
#region ClassMllpServerTransfer

    /// <summary>
    ///   Represents a TCP/IP socket session with a connected remote host; the
    ///   local host is a server.
    /// </summary>
    internal sealed class MllpServerTransfer : SocketConnection
    {
#region Fields

        string outputFileName = "";
        CmsContent outputStream = null;
        ByteBuffer3 outputData = new ByteBuffer3();
        /// <summary>
        /// BuildAck and BuildNak show that every framing byte used here comes from owner.t(), O(),
        /// D(), W() and H(). Each call to owner also passes GetServerName() to identify this
        /// session.
        /// </summary>
        SessionSettings owner = null;
        CmsContent outputFile = null;
        long receiveDeadline = -1;
        long bytesReceived = -1;
        /// <summary>
        /// Parser state kept between packets: 0 looks for a start block, 1 tells an acknowledgement
        /// from a data block, 2 copies body bytes, and 3 expects the EOL byte.
        /// </summary>
        int state = 0;
        string inputFileName = "";
        CmsContent inputStream = null;
        byte[] inputData = CryptoSettings.a;
        bool ackReceived = false;
        bool nakReceived = false;
        /// <summary>
        /// Holds bytes after a start block while fewer than four are available, so an ACK or NAK
        /// frame split across packets can still be compared whole.
        /// </summary>
        ByteBuffer3 pendingAck = new ByteBuffer3();

#endregion

#region Constructors

        /// <summary>
        ///   Constructor; does not initialize any properties.
        /// </summary>
        internal MllpServerTransfer(SessionSettings owner, Socket socket, object userData, string label)
            : base(owner, socket, userData, label)
        {
            this.owner = owner;
        }
        /// <param name="owner">
        ///   The creator of an object of this class; usually the instance of the
        ///   containing class.
        /// </param>
        ///
        /// <param name="socket">
        ///   The socket used for the session.
        /// </param>
        ///
        /// <param name="userData">
        ///   An arbitrary object allowing the creator of an object of this class
        ///   to attach (relatively large) amounts of arbitrary data; this data
        ///   may be accessible to safe users of this class.
        /// </param>
        ///
        /// <param name="label">
        ///   A label uniquely identifying the session; must not be zero length,
        ///   but is not otherwise restricted.
        /// </param>

#endregion

#region Public Methods

        /// <summary>
        ///   Begins an "outgoing" (server) data transfer to the remote host.
        /// </summary>
        public void SendData()
        {
          object syncRoot = null;
          bool locked = false;

            if (!Bj())
                throw new PgpException(1117, "Action impossible while not connected.");

            ackReceived = nakReceived = false;

            try
            {
                // Entered inside try with the ref flag, so finally releases the lock only if it
                // was taken; NotifyDataReceived uses the same lock object.
                Monitor.Enter(syncRoot = x, ref locked);

                pendingAck.Y();

                owner.A(GetServerName(), "Beginning outgoing data transfer.");

                byte[] marker = new byte[1];
                marker[0] = owner.t();
                gI(marker);

                // The payload source is chosen in this order: GetTransportBlocking(), which is the
                // inputStream field; then GetTls12SignatureAlgorithms(), the inputFileName field,
                // if non-empty; then GetAuthenticationInfo(), the inputData field.
                if (GetTransportBlocking() != null)
                {
                    owner.b(GetServerName(), "Sending data from the input stream.");
                    IZ(GetTransportBlocking());
                }
                else if (this.GetTls12SignatureAlgorithms().Length > 0)
                {
                    owner.b(GetServerName(), "Sending data from the input file \"" + this.GetTls12SignatureAlgorithms() +
                      "\".");
                    this.ddQ(this.GetTls12SignatureAlgorithms());
                }
                else
                {
                    owner.b(GetServerName(), ("Sending data from InputData (" + inputData.Length + " bytes)."));
                    gI(GetAuthenticationInfo());
                }

                marker = new byte[2];
                marker[0] = owner.W();
                marker[1] = owner.H();
                gI(marker);

                // When owner.k() is true, the method stays here until ProcessReceivedData sets
                // ackReceived or nakReceived. A dropped connection throws 1120, and a NAK throws
                // 670.
                if (owner.k())
                {
                    owner.A(GetServerName(), "MLLP version 2 protocol in use; must wait for a commit " +
                      "acknowledgement.");

                    while (!ackReceived && !nakReceived)
                    {
                        if (!Bj())
                            throw new PgpException(1120, "Connection dropped by remote host.");

                        @as();
                    }

                    owner.A(GetServerName(), ackReceived ? "Received a positive commit acknowledgement (ACK)." :
                      "Received a negative commit acknowledgement (NAK).");

                    if (nakReceived)
                        throw new PgpException(670, "Negative commit acknowledgement (NAK) received " +
                            "from client.");
                }

                owner.A(GetServerName(), "Sent data successfully.");
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

#endregion

#region Protected Methods (Event Handlers)

        /// <summary>
        /// Holds lock x around the base handling, the re-arming of the deadline when owner.N() is
        /// positive, and the parsing. Parse exceptions are passed to djC rather than thrown.
        /// </summary>
        public override void NotifyDataReceived(byte[] data, bool last)
        {
          bool locked = false;
          object syncRoot = null;

            try
            {
                Monitor.Enter(syncRoot = x, ref locked);

                base.NotifyDataReceived(data, last);

                try
                {
                    if (owner.N() > 0)
                        SetReceiveTimeout(owner.N());

                    ProcessReceivedData(data);
                }
                catch (Exception error)
                {
                    djC(error);
                }
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

#endregion

#region Private (Helper) Methods

        /// <summary>
        /// Same state machine as on the client side, with every framing byte read from owner at the
        /// point of use, so one packet may complete several frames or only part of one.
        /// </summary>
        void ProcessReceivedData(byte[] data)
        {
            owner.b(GetServerName(), "Receiving " + data.Length + " bytes of data.");

            for (int position = 0; position < data.Length; )
            {
            switch (state)
            {
                case 0:
                {
                    int index = this.FindByte(data, owner.t(), position);

                    // Bytes before the start block are reported with error 671 and skipped; if no
                    // start block exists, the rest of the packet is dropped and the deadline
                    // disarmed.
                    if (index != position)
                    {
                        byte[] ignored = index < 0 ? StringHelper2.W(data, position, data.Length - position) : StringHelper2.W(data, position, index - position);

                        owner.I(GetServerName(), 671, "Data received prior to receiving a start block " +
                            "character; ignoring... (HexEncoded Data: " +
                            StringHelper2.Ux(ignored) + ").");

                        owner.A(GetServerName(), "Data received prior to receiving a start block character; " +
                            "ignoring... (HexEncoded Data: " + StringHelper2.Ux(ignored) + ").");

                        if (index < 0)
                        {
                            receiveDeadline = -1;
                            return;
                        }
                    }

                    owner.b(GetServerName(), "Received a start block character.");

                    bytesReceived = 0;
                    outputData.Y();
                    pendingAck.Y();

                    // Position stays on the start block byte, because an acknowledgement frame
                    // begins with it and state 1 compares four bytes from here.
                    position = index;
                    state = 1;
                }
                break;

                case 1:
                {
                    // If pendingAck.J() plus the remaining bytes is under four, the rest is stored
                    // and the loop ends; otherwise stored bytes are joined with the new ones and
                    // parsing restarts at position 0.
                    if (pendingAck.J() + data.Length - position < 4)
                    {
                        pendingAck.F(StringHelper2.W(data, position, data.Length - position));
                        position = data.Length;
                        break;
                    }
                    else if (pendingAck.J() > 0)
                    {
                        pendingAck.F(StringHelper2.W(data, position, data.Length - position));
                        data = pendingAck.c();
                        pendingAck.Y();
                        position = 0;
                    }

                    byte[] marker = StringHelper2.W(data, position, 4);

                    if (StringHelper2.GG(marker, this.BuildAck()))
                    {
                        ackReceived = true;
                        state = 0;

                        owner.D(GetServerName(), true);

                        position += 4;
                    }
                    else if (StringHelper2.GG(marker, BuildNak()))
                    {
                        nakReceived = true;
                        state = 0;

                        owner.D(GetServerName(), false);

                        position += 4;
                    }
                    else
                    {
                        owner.l(GetServerName());

                        // A file is opened per block only when a file name and no stream are set; otherwise
                        // WriteReceivedData uses the stream or memory.
                        if (GetInputStream() == null && GetNegotiatedCipherInfo().Length > 0)
                            outputFile = new CertificateFileWriter(GetNegotiatedCipherInfo());

                        // Skips the start block byte so that state 2 copies from the first body
                        // byte.
                        position++;
                        state = 2;
                    }
                }
                break;

                case 2:
                {
                    // Copies up to the end block byte or to the end of the packet. For example,
                    // position 1 with the end block at 4 gives a 3-byte chunk and moves position
                    // to 5.
                    int index = this.FindByte(data, owner.W(), position), length = index >= 0 ? index - position : data.Length - position;
                    byte[] chunk = StringHelper2.W(data, position, length);

                    bytesReceived += length;

                    owner.b(GetServerName(), "Received " + length + " bytes of data.");

                    owner.D(GetServerName(), bytesReceived, chunk);
                    this.WriteReceivedData(chunk, (index >= 0));

                    if (index >= 0)
                    {
                        owner.b(GetServerName(), "Received an end block character.");
                        state = 3;
                    }

                    position = (index >= 0 ? index + 1 : data.Length);
                }
                break;

                case 3:
                {
                    bool[] accepted = { true };

                    // Only reached with a byte at position. A byte that is not EOL is left for
                    // state 0 to rescan, and the block is marked as not accepted.
                    if (data[position] != owner.H())
                    {
                        owner.I(GetServerName(), 671, "An EOL character was not received immediately" +
                          " after the end block character.");

                        owner.A(GetServerName(), "An EOL character was not received immediately " +
                          "after the end block character.");

                        accepted = new bool[1];
                    }
                    else
                    {
                        owner.b(GetServerName(), "Received an EOL character.");
                        position++;
                    }

                    owner.G(GetServerName());

                    if (owner.k())
                    {
                        // owner.I may change accepted[0] before the reply is chosen; the reply
                        // frame is BuildAck or BuildNak.
                        owner.I(GetServerName(), accepted);

                        if (accepted[0])
                        {
                            owner.A(GetServerName(),
                              "MLLP version 2 protocol in use; sending positive " +
                                "commit acknowledgement (ACK).");

                            this.ddj(this.BuildAck());
                        }
                        else
                        {
                            owner.A(GetServerName(),
                              "MLLP version 2 protocol in use; sending negative " +
                              "commit acknowledgement (NAK).");

                            this.ddj(BuildNak());
                        }
                    }

                    owner.A(GetServerName(), "Received data successfully.");
                    state = 0;
                }
                break;
            }
            }

            // The deadline is cleared only when the call ends between frames.
            if (state == 0) receiveDeadline = -1;
        }

        /// <summary>
        /// Writes to GetInputStream(), which is the outputStream field, if it is set; otherwise to
        /// a file opened in state 1; otherwise to outputData. A failed write closes the file and
        /// rethrows, and the file is also closed after the last chunk of a block.
        /// </summary>
        void WriteReceivedData(byte[] chunk, bool last)
        {
          Exception error;

          if (this.GetInputStream() != null)
          {
            owner.A(GetServerName(), "Writing received data to the output stream.");
            this.GetInputStream().dPz(chunk);
            return;
          }

          if (outputFile != null)
          {
            try
            {
              owner.A(GetServerName(), "Writing received data to the output file \"" +
                GetNegotiatedCipherInfo() + "\").");

              outputFile.dPz(chunk);
            }
            catch (Exception writeError)
            {
                    error = writeError;
                    try
                    {
                        outputFile.djr();
                    }
                    catch (Exception) { }
                    finally { outputFile = null; }

              throw error;
            }
            finally
            {
                if (last && outputFile != null)
                {
                    try
                    {
                        outputFile.djr();
                    }
                    catch (Exception closeError) { error = closeError; } finally { outputFile = null; }
                }
            }
          }
          else
          {
            owner.A(GetServerName(), "Writing received data to OutputData.");
            outputData.F(chunk);
          }
        }

        /// <summary>
        /// Returns the parser to idle, with no deadline, a count of -1 and state 0.
        /// </summary>
        public void GetLogSslPackets()
        {
            receiveDeadline = -1;
            bytesReceived = -1;
            state = 0;
        }

        /// <summary>
        /// When a block is in progress, an open output file is closed with error 672 reported, and
        /// any error from closing is ignored.
        /// </summary>
        public override void NotifyDisconnect(int code, string text)
        {
            base.NotifyDisconnect(code, text);

            if (state != 0 && outputFile != null)
            {
                owner.I(GetServerName(), 672, "A network interruption forced the closure of " +
                    "the file stream.");

                try
                {
                    outputFile.djr();
                }
                catch (Exception) { }
                finally { outputFile = null; }
            }
        }

        /// <summary>
        /// Cross-named pairs: GetNegotiatedCipherInfo and SetInputFileName use outputFileName,
        /// GetInputStream and SetInputStream use outputStream, GetTls12SignatureAlgorithms and
        /// SetTls13SupportedGroups use inputFileName, and GetTransportBlocking and SetOutputStream
        /// use inputStream.
        /// </summary>
        public string GetNegotiatedCipherInfo() { return outputFileName; }
        public void SetInputFileName(string value) { outputFileName = value; }

        public CmsContent GetInputStream() { return outputStream; }
        public void SetInputStream(CmsContent value) { outputStream = value; }

        public byte[] GetOutputData() { return outputData.c(); }

        public string GetTls12SignatureAlgorithms() { return inputFileName; }
        public void SetTls13SupportedGroups(string value) { inputFileName = value; }

        public CmsContent GetTransportBlocking() { return inputStream; }
        public void SetOutputStream(CmsContent value) { inputStream = value; }

        public byte[] GetAuthenticationInfo() { return inputData; }
        public void SetInputData(byte[] value) { inputData = value; }

        public long GetReceiveDeadline() { return receiveDeadline; }
        /// <summary>
        /// Deadline is ArrayUtil.t() plus seconds times 1000; for example, 30 adds 30000.
        /// </summary>
        public void SetReceiveTimeout(long seconds) { receiveDeadline = ArrayUtil.t() + seconds * 1000L; }

        /// <summary>
        /// Scans forward from start; returns -1 for null or empty data or for a start at or past
        /// the end.
        /// </summary>
        int FindByte(byte[] data, byte value, int start)
        {
            if (data == null || data.Length == 0 || start >= data.Length)
                return -1;

            for (int index = start; index < data.Length; index++)
                if (data[index] == value)
                    return index;

            return -1;
        }

      /// <summary>
      /// Built on each call from owner in the order t(), O(), W(), H(); it is both the pattern
      /// matched in state 1 and the frame sent as a positive reply.
      /// </summary>
      byte[] BuildAck()
      {
        byte[] result;

        result = new byte[] { owner.t(), owner.O(), owner.W(), owner.H() };

        return result;
      }

        byte[] BuildNak()
        {
            byte[] result;

            result = new byte[] { owner.t(), owner.D(), owner.W(), owner.H() };

            return result;
        }

#endregion
    }

#endregion
}
