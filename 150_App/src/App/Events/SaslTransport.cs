using System;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    internal class SaslTransport : Transport
    {

        /// <summary>
        /// The transport to read / write to.
        /// </summary>
        private Transport transport;

        /// <summary>
        /// The SASL client (passed to the constructor).
        /// </summary>
        private ISaslClient saslClient;

        /// <summary>
        /// Has the SASL connection been opened yet?
        /// </summary>
        private bool isOpen = false;

        /// <summary>
        /// Should we wrap/unwrap the data.
        /// </summary>
        private bool shouldWrap = false;

        /// <summary>
        /// This transport will unwrap the incoming bytes and place them
        /// in this byte array.
        /// </summary>
        private MemoryTransport readBuffer = new MemoryTransport();

        /// <summary>
        /// The write buffer for the wrapped data.
        /// </summary>
        private readonly ByteBuffer writeBuffer = new ByteBuffer(1024);

        /// <summary>
        /// Temporary buffer for reading the frame size.
        /// </summary>
        private readonly byte[] messageHeader = new byte[5];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transport">The Tr pc transport to use.</param>
        /// <param name="saslClient">
        /// The SASL client to use to perform the negotiation.
        /// </param>
        public SaslTransport(Transport transport, ISaslClient saslClient)
        {
            this.saslClient = saslClient;
            this.transport = transport;
        }

        /// <summary>
        /// Sets wrap mode
        /// </summary>
        /// <param name="mode">
        /// 'auth', or 'auth-conf'
        /// </param> 
        public void SetQop(string mode)
        {
            if (!KeywordValidator.EN(mode, "auth"))
            {
                this.shouldWrap = true;
            }
            else
            {
                this.shouldWrap = false;
            }
        }

        /// <summary>
        /// Has the client completed the authentication?
        /// </summary>
        /// <returns>True if the authentication is completed</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsOpen()
        {
            return isOpen;
        }


        /// <summary>
        /// Closes the underlying transport.
        /// </summary>
        public void Reset()
        {
            this.Close();
        }


        /// <summary>
        /// Close the underlying transport if it was previously opened.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Reset();
        }


        /// <summary>
        /// Start the Sasl negotiation.
        /// NOTE: Do not call Open on this Transport directly.
        /// </summary>
        /// <remarks>
        /// Use the enclosed rpc transport's open method. This transport's
        /// open call is just a hook to do the SASL Negotiation.
        /// </remarks>
        public override void Open()
        {
            if (this.isOpen)
            {
                throw new TransportException(TransportException.EQ.ALREADY_OPEN);
            }

            if (!transport.IsOpen())
            {
                transport.Open();
            }

            // open must start with a SaslNegotiation containing the mechanism.
            bool isInitial = true;
            try
            {
                do
                {
                    byte[] payload = new byte[0];
                    // get the mechanism
                    byte[] challenge = saslClient.eN();
                    if (isInitial)
                    {
                        isInitial = false;

                        this.SendToken(1, challenge);

                        // send the sasl start command
                        saslClient.fh(payload);
                    }
                    else
                    {
                        this.SendToken(2, challenge);

                        payload = this.ReceiveToken();
                        saslClient.fh(payload);
                    }
                }
                while (!saslClient.ep());
            }
            catch (System.Exception ex)
            {
                throw new TransportException(TransportException.EQ.NOT_OPEN, "Failed to open SASL Transport: " + ex.Message);
            }

            this.isOpen = true;
        }


        /// <summary>
        /// Clean up anything we may have leaked.
        /// </summary>
        public override void Close()
        {
            if (transport != null)
            {
                transport.Close();

                isOpen = false;
                transport = null;
            }
        }
        #region TTransport methods
        /// <summary>
        /// Writes the buffer's contents to the trasport.
        /// Writes are wrapped if the wrap mode is set.
        /// </summary>
        public override void Flush()
        {
            byte[] buf = this.writeBuffer.eL();
            int len = this.writeBuffer.eg();
            this.writeBuffer.eh();

            if (this.shouldWrap)
            {
                try
                {
                    buf = saslClient.uO(buf, 0, len);
                }
                catch (System.Exception ex)
                {
                    throw new TransportException(KeywordValidator.pj(ex), ex);
                }
                len = buf.Length;
            }
            this.WriteFrameSize(len);
            transport.Write(buf, 0, len);
            transport.Flush();
        }

        /// <summary>
        /// Reads from the underlying transport.
        /// The data is unwrapped if the wrap mode is set.
        /// </summary>
        /// <param name="buf">byte array to read into</param>
        /// <param name="off">offset to start at</param>
        /// <param name="len">max number of bytes to read</param>
        /// <returns>The number of bytes actually read</returns>
        public override int Read(byte[] buf, int off, int len)
        {
            if (!this.IsOpen())
            {
                throw new TransportException(TransportException.EQ.UNKNOWN, "SASL authentication not complete");
            }


            // Here's the plan: we'll read as many bytes as were requested,
            // reading new frames until we have the right number of bytes.

            int got = this.readBuffer.Read(buf, off, len);

            if (got > 0)
            {
                return got;
            }

            try
            {
                this.ReadFrame();
            }
            catch (TransportException)
            {
                throw;
            }

            // It is possible for the read to return 0 if the since-unwrapped frame
            // we just read contained zero-length payload. But that's okay--Thrift will just ask again.
            return this.readBuffer.Read(buf, off, len);
        }

        /// <summary>
        /// Writes the data into the write buffer.
        /// </summary>
        /// <param name="buf">byte array container the to write from</param>
        /// <param name="off">the offset to start at writing from</param>
        /// <param name="len">the max number of bytes to write</param>
        public override void Write(byte[] buf, int off, int len)
        {
            if (!this.IsOpen())
            {
                throw new TransportException(TransportException.EQ.NOT_OPEN, "SASL authentication not complete");
            }

            this.writeBuffer.uL(buf, off, len);
        }
        #endregion

        /// <summary>
        /// Send a sasl response or challenge
        /// </summary>
        /// <param name="status">The status to send</param>
        /// <param name="payload">The contents to send</param>
        protected internal void SendToken(byte status, byte[] payload)
        {
            if (payload == null)
            {
                payload = new byte[0];
            }

            this.messageHeader[0] = status;
            SaslTransport.BigEndianCodec.WriteInt32At(payload.Length, this.messageHeader, 1);

            // Write the status and length in one syscall
            this.transport.y(this.messageHeader);
            this.transport.y(payload);
            this.transport.Flush();
        }

        /// <summary>
        /// Receive a response or command.
        /// </summary>
        /// <returns>Payload of the command or response</returns>
        protected internal byte[] ReceiveToken()
        {
            this.transport.b(this.messageHeader, 0, this.messageHeader.Length);

            if (this.messageHeader[0] == 4 || this.messageHeader[0] == 3)
            {
                throw new TransportException("Unexpected Sasl response status {" + this.messageHeader[0] + "}.");
            }

            int payloadBytes = SaslTransport.BigEndianCodec.ReadInt32At(this.messageHeader, 1);

            if (payloadBytes < 0 || payloadBytes > 104857600)
            {
                string msg = "Invalid payload header length: " + payloadBytes;
                try
                {
                    this.SendToken(4, Encoding.UTF8.GetBytes(msg));
                }
                catch (System.Exception ex)
                {
                    msg = msg + "\nAlso, could not send response: " + ex.ToString();
                }

                throw new TransportException(TransportException.EQ.UNKNOWN, msg);
            }

            byte[] payload = new byte[payloadBytes];
            this.transport.b(payload, 0, payload.Length);
            return payload;
        }

        /// <summary>
        /// Reads a 4-byte signed integer from the stream.
        /// </summary>
        /// <returns>A 4-byte signed integer or a negative number for end of stream</returns>
        protected internal int ReadFrameSize()
        {
            byte[] varBuf = new byte[4];
            this.transport.b(varBuf, 0, varBuf.Length);
            int varSize = SaslTransport.BigEndianCodec.ReadInt32(varBuf);

            // Should not be negative since we have 4 bytes, but still just to be safe
            return varSize;
        }


        protected internal void WriteFrameSize(int varSize)
        {
            byte[] sizeBuf = new byte[4];
            SaslTransport.BigEndianCodec.WriteInt32(varSize, sizeBuf);
            this.transport.y(sizeBuf);
        }

        /// <summary>
        /// Reads the next frame from the underlying transport,
        /// and sets it as the current read buffer.
        /// </summary>        
        private void ReadFrame()
        {
            int size = ReadFrameSize();

            if (size < 0)
                throw new TransportException(TransportException.EQ.UNKNOWN, "Read a negative frame size (" + size + ")!");

            byte[] buff = new byte[size];
            this.transport.b(buff, 0, size);

            if (this.shouldWrap)
            {
                try
                {
                    buff = saslClient.uh(buff, 0, size);
                }
                catch (System.Exception ex)
                {
                    throw new TransportException(KeywordValidator.pj(ex), ex);
                }
            }

            this.readBuffer.SetBuffer(buff);
        }


        public static class BigEndianCodec
        {
            /// <summary>
            /// Convert an encoded 4-byte array into an int using Big Endian encoding.
            /// </summary>
            /// <param name="buf">4 byte buffer containing the encoded int32</param>
            /// <returns>the retrieved 32-bit integer</returns>
            public static int ReadInt32(byte[] buf)
            {
                int result = ReadInt32At(buf, 0);
                return result;
            }

            /// <summary>
            /// Convert an integer to a 4-byte array in Big Endian notation.
            /// </summary>
            /// <returns>the encoded int32 into the given byte array.</returns>
            public static void WriteInt32(int value, byte[] buf)
            {
                WriteInt32At(value, buf, 0);
            }

            /// <summary>
            /// Convert an integer to a 4-byte array in Big Endian notation.
            /// </summary>
            /// <returns>the encoded int32 into the given byte array, starting at the given offset.</returns>
            public static void WriteInt32At(int value, byte[] buf, int off)
            {
                buf[off] = (byte)(0xff & (value >> 24));
                buf[off + 1] = (byte)(0xff & (value >> 16));
                buf[off + 2] = (byte)(0xff & (value >> 8));
                buf[off + 3] = (byte)(0xff & (value));
            }

            /// <summary>
            /// Convert an encoded 4-byte array into an int using Big Endian encoding.
            /// </summary>
            /// <param name="buf">The buffer containing the int32</param>
            /// <param name="off">The offset into the given array that the int32 is encoded</param>
            /// <returns>The retrieved 32-bit integer</returns>
            public static int ReadInt32At(byte[] buf, int off)
            {
                int result = ((buf[off] & 0xFF) << 24) |
                    ((buf[off + 1] & 0xFF) << 16) |
                    ((buf[off + 2] & 0xFF) << 8) |
                    (buf[off + 3] & 0xFF);
                return result;
            }
        }

    }
}
