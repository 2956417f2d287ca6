namespace DataProviders {
    /// <summary>
    /// Transport that wraps another transport and performs a SASL client handshake when opened.
    /// </summary>
    class SaslTransport : TransportBase {
        /// <summary>
        /// The wrapped transport.
        /// </summary>
        private TransportBase transport_;
        /// <summary>
        /// Wraps data frames once the handshake is done and the QOP is not "auth".
        /// </summary>
        private ISaslClient saslClient;
        private bool open = false;
        /// <summary>
        /// When true, every frame is wrapped on Flush and unwrapped in ReadFrame by the SASL
        /// client.
        /// </summary>
        private bool override_ = false;
        /// <summary>
        /// Holds the unread rest of the last unwrapped frame. Read drains it before pulling the
        /// next frame.
        /// </summary>
        private MemoryTransport saslResp_ = new MemoryTransport();
        private readonly GrowableBuffer writeBuffer_ = new GrowableBuffer(1024);
        private readonly byte[] messageHeader_ = new byte[5];

        public SaslTransport(TransportBase transport, ISaslClient client) {
            this.saslClient = client;
            transport_ = transport;
        }

        /// <summary>
        /// Only "auth" (as matched by NameComparer.QO) turns wrapping off. Any other value, empty
        /// included, turns it on.
        /// </summary>
        public void ApplyQop(string qop) {
            if (NameComparer.QO(qop, "auth")) {
                override_ = false;
            } else {
                override_ = true;
            }

        }

        /// <summary>
        /// Returns whether the SASL handshake has completed and this transport is open.
        /// </summary>
        /// <returns>true if this transport is open, otherwise false.</returns>
        public override bool IsOpen() {
            return open;
        }

        public void Reset() {
            Close();
        }

        /// <summary>
        /// Closes the wrapped transport.
        /// </summary>
        protected override void OnDispose(bool disposing) {
            Reset();
        }

        /// <summary>
        /// Opens the underlying transport if it is not already open. Then performs a SASL
        /// client handshake.
        /// </summary>
        /// <exception cref="HttpTransportException">thrown if the underlying transport's open() throws,
        /// if the handshake fails, or if Read/Write operations during the handshake fail.</exception>
        public override void Open() {
            // The handshake runs only once per instance, so a second Open is refused.
            if (open) {
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.ALREADY_OPEN);
            }

            if (!transport_.IsOpen()) {
                transport_.Open();
            }

            bool isFirst = true;
            try {
                byte[] challenge = null;
                // The first round sends status 1 and feeds the client an empty challenge without
                // reading a reply. Later rounds send status 2 and pass the server's reply on. The
                // loop ends when the client reports it has finished.
                do {
                    challenge = new byte[0];
                    byte[] response = this.saslClient.HM();
                    if (isFirst) {
                        isFirst = false;
                        SendSaslMessage((byte)1, response);
                        this.saslClient.xf(challenge);
                    } else {
                        SendSaslMessage((byte)2, response);
                        challenge = ReceiveSaslMessage();
                        this.saslClient.xf(challenge);
                    }
                } while (!this.saslClient.Hu());
            } catch (System.Exception ex) {
                // Every handshake failure becomes NOT_OPEN, and the open flag stays false.
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.NOT_OPEN, "Failed to open SASL Transport: " + ex.Message);
            }

            open = true;
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Close() {
            // After Close the wrapped transport reference is null, so this instance cannot be
            // opened again.
            if (transport_ != null) {
                transport_.Close();
                open = false;
                transport_ = null;
            }

        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Flush() {
            // Takes the bytes and length before Reset so the buffer can be reused. When wrapping
            // is on, the sent length is the wrapped length, not the buffered count.
            byte[] data = writeBuffer_.ToArray();
            var length = writeBuffer_.Count();
            writeBuffer_.Reset();
            if (override_) {
                try {
                    data = saslClient.Lg(data, 0, length);
                } catch (System.Exception ex) {
                    throw new HttpTransportException(NameComparer.hJ(ex), ex);
                }

                length = data.Length;
            }

            // Frame = 4-byte big-endian length followed by the payload. For example, 300 bytes go
            // out as 00 00 01 2C and then the data.
            WriteFrameSize(length);
            transport_.Write(data, 0, length);
            transport_.Flush();
        }

        public override int Read(byte[] buffer, int offset, int length) {
            if (!IsOpen()) {
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.UNKNOWN, "SASL authentication not complete");
            }

            // A new frame is read only when the leftover buffer is empty. A single call never
            // returns bytes from two frames.
            var read = saslResp_.Read(buffer, offset, length);
            if (read > 0) {
                return read;
            }

            try {
                ReadFrame();
            } catch (HttpTransportException) {
                throw;
            }

            return saslResp_.Read(buffer, offset, length);
        }

        public override void Write(byte[] buffer, int offset, int length) {
            if (!IsOpen()) {
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.NOT_OPEN, "SASL authentication not complete");
            }

            writeBuffer_.Write(buffer, offset, length);
        }

        /// <summary>
        /// Send a payload.
        /// Sasl transport message format:
        /// status byte - 1 bytes (no endian issue)
        /// payload length - 4 bytes, big endian
        /// payload - payload length bytes
        /// </summary>
        /// <param name="status"></param>
        /// <param name="payload"></param>
        /// <exception cref="HttpTransportException"></exception>
        protected internal void SendSaslMessage(byte status, byte[] payload) {
            if (payload == null) {
                payload = new byte[0];
            }

            messageHeader_[0] = status;
            // Header = the status byte followed by the big-endian length at offset 1. A 5-byte
            // payload with status 2 gives 02 00 00 00 05.
            SaslTransport.BigEndianCodec.WriteInt32At(payload.Length, messageHeader_, 1);
            transport_.v(messageHeader_);
            transport_.v(payload);
            transport_.Flush();
        }

        /// <summary>
        /// Receive a payload.
        /// Sasl transport message format:
        /// status byte - 1 bytes (no endian issue)
        /// payload length - 4 bytes, big endian
        /// payload - payload length bytes
        /// </summary>
        /// <returns></returns>
        /// <exception cref="HttpTransportException"></exception>
        protected internal byte[] ReceiveSaslMessage() {
            transport_.Lt(messageHeader_, 0, messageHeader_.Length);
            // Statuses 3 and 4 are rejected before the length is read. Any other status is
            // accepted.
            if (messageHeader_[0] == 4 || messageHeader_[0] == 3) {
                throw new HttpTransportException("Unexpected Sasl response status {" + messageHeader_[0] + "}.");
            }

            var payloadLength = SaslTransport.BigEndianCodec.ReadInt32At(messageHeader_, 1);
            // 104857600 bytes = 100 MiB. A negative or larger length is answered with a status-4
            // message and then thrown. A failure to send that message is appended to the error
            // text.
            if (payloadLength < 0 || payloadLength > 104857600) {
                var message = "Invalid payload header length: " + payloadLength;
                try {
                    SendSaslMessage((byte)4, System.Text.Encoding.UTF8.GetBytes(message));
                } catch (System.Exception ex) {
                    message = message + "\nAlso, could not send response: " + ex.ToString();
                }

                throw new HttpTransportException(HttpTransportException.TransportErrorKind.UNKNOWN, message);
            }

            var payload = new byte[payloadLength];
            transport_.Lt(payload, 0, payload.Length);
            return payload;
        }

        protected internal int ReadFrameSize() {
            byte[] sizeBytes = new byte[4];
            transport_.Lt(sizeBytes, 0, sizeBytes.Length);
            return SaslTransport.BigEndianCodec.ReadInt32(sizeBytes);
        }

        /// <summary>
        /// Write the integer as a 4 byte array, in big endian format, to the wrapped transport.
        /// </summary>
        /// <param name="size"> to be written </param>
        /// <exception cref="HttpTransportException"></exception>
        protected internal void WriteFrameSize(int size) {
            byte[] sizeBytes = new byte[4];
            SaslTransport.BigEndianCodec.WriteInt32(size, sizeBytes);
            transport_.v(sizeBytes);
        }

        /// <summary>
        /// Read a data frame and make its payload available for reading.
        /// Frame format:
        /// payload length - 4 bytes, big endian
        /// payload - payload length bytes
        /// </summary>
        /// <exception cref="HttpTransportException"></exception>
        private void ReadFrame() {
            var dSize = ReadFrameSize();
            if (dSize < 0) {
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.UNKNOWN, "Read a negative frame size (" + dSize + ")!");
            }

            // Uses the same 100 MiB cap as handshake messages, so a corrupt size cannot trigger a
            // huge allocation.
            if (dSize > 104857600) {
                throw new HttpTransportException(HttpTransportException.TransportErrorKind.UNKNOWN, "Invalid frame size: " + dSize);
            }

            byte[] frame = new byte[dSize];
            transport_.Lt(frame, 0, dSize);
            if (override_) {
                try {
                    frame = saslClient.Lx(frame, 0, dSize);
                } catch (System.Exception ex) {
                    throw new HttpTransportException(NameComparer.hJ(ex), ex);
                }
            }

            saslResp_.SetBuffer(frame);
        }

        public static class BigEndianCodec {
            /// <summary>
            /// Convert 4 bytes into an int, big-endian. </summary>
            /// <param name="buf"> byte array to read from </param>
            /// <returns> the converted value </returns>
            public static int ReadInt32(byte[] buf) {
                return ReadInt32At(buf, 0);
            }

            /// <summary>
            /// Write an int in to a byte array, in big-endian format. </summary>
            /// <param name="value">  write this value </param>
            /// <param name="buf">    to this byte array </param>
            public static void WriteInt32(int value, byte[] buf) {
                WriteInt32At(value, buf, 0);
            }

            /// <summary>
            /// Write an int into a byte array, in big-endian format. </summary>
            /// <param name="val">    write this value </param>
            /// <param name="buf">    to this byte array </param>
            /// <param name="offset"> starting at this location </param>
            public static void WriteInt32At(int val, byte[] buf, int offset) {
                // Most significant byte first: 0x01020304 becomes 01 02 03 04.
                buf[offset] = (byte)(0xff & (val >> 24));
                buf[offset + 1] = (byte)(0xff & (val >> 16));
                buf[offset + 2] = (byte)(0xff & (val >> 8));
                buf[offset + 3] = (byte)(0xff & (val));
            }

            /// <summary>
            /// Converts 4 consecutive bytes in a byte array into an int in big-endian format. </summary>
            /// <param name="buf"> byte[] to convert into an int </param>
            /// <param name="offset"> the beginning of the int to convert </param>
            /// <returns> resulting int </returns>
            public static int ReadInt32At(byte[] buf, int offset) {
                // Masking with 0xff keeps each byte unsigned before shifting. The high byte can
                // still make the result negative, which is why callers check for below zero.
                return (buf[offset] & 0xff) << 24 | (buf[offset + 1] & 0xff) << 16 |
                        (buf[offset + 2] & 0xff) << 8 | buf[offset + 3] & 0xff;
            }
        }
    }

}
